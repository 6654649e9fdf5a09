/*
 * Describes a menu tree: each Menu has an id, label, workflow id, submenus and options, and each
 * MenuOption ties a title and question id to a menu id.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Model.System
{
    public class Menu
    {
        public string MenuId { get; set; }

        public string Label { get; set; }

        public string WorkflowId { get; set; }

        public IEnumerable<Menu> Submenus { get; set; }

        public IEnumerable<MenuOption> Options { get; set; }
    }

    public class MenuOption
    {
        public string Title { get; set; }

        public int QuestionId { get; set; }

        public string MenuId { get; set; }
    }
}
