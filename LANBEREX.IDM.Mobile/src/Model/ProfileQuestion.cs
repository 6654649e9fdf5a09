/*
 * Describes one entry of a profile question list, with its user tags, header and detail text,
 * answer and position flags, and a callback that takes a ProfileQuestion.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Model
{
    public class ProfileQuestion
    {
        public List<Docstore.Models.IdmUser.Tag> TagIds { get; set; }

        public string Header { get; set; }

        public string Detail { get; set; }

        public bool IsAnswer { get; set; }

        public bool IsLastElement { get; set; }

        public bool IsFirstElement { get; set; }

        public bool SupportMultipleAnswers { get; set; }

        public Action<ProfileQuestion> SelectionHandler { get; set; }
    }
}
