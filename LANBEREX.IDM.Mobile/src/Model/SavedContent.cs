/*
 * Holds one titled group of saved items, with its count as text, content thumbnails and patient
 * data reports.
 */
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.Docstore.Models;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Model
{
    public class SavedContent
    {
        public string Title { get; set; }

        public string Count { get; set; }

        public IEnumerable<ContentThumbnail> ContentCollection { get; set; }

        public IEnumerable<PatientDataReport> ReportCollection { get; set; }
    }
}
