/*
 * Lists the Q&A entries for one category. Navigation passes a string dictionary with "subtitle"
 * and "category" keys, and each page appearance fetches that category's items through
 * ContentSelectorService and replaces QnAList. Failures are logged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class QnADiabetesListViewModel : BaseRalrenorViewModel
    {
        public string QnACategory { get; set; }

        List<QnA> _qnAList;
        public List<QnA> QnAList
        {
            get { return _qnAList; }
            set
            {
                _qnAList = value;
                RaisePropertyChanged(nameof(QnAList));
            }
        }

        string _subTitleText;
        public string SubTitleText
        {
            get { return _subTitleText; }
            set
            {
                _subTitleText = value;
                RaisePropertyChanged(nameof(SubTitleText));
            }
        }

        public QnADiabetesListViewModel()
        {

        }

        /// <inheritdoc />
        public override void OnNavigationStarted(object parameters)
        {
            // The cast needs a Dictionary<string,string>, and both keys must be present or the
            // indexer throws.
            var param = (Dictionary<String,String>)parameters;
            SubTitleText = param["subtitle"];
            QnACategory = param["category"];
        }

        /// <inheritdoc />
        public override void OnPageAppearing()
        {
            // The outer handler logs an exception only if GetDiabetesQnAList itself faults.
            GetDiabetesQnAList().ContinueWithExceptionHandler(exception =>
            {
                if (exception != null)
                {
                    LogError("Error getting diabates Q&A items ", exception);
                }
            });
        }

        async Task GetDiabetesQnAList()
        {
            // The continuation handles a failed fetch itself by logging it and returning, which
            // leaves QnAList unchanged. A null result also leaves the list unchanged. Otherwise
            // the items are copied into a new list, so the setter raises a change notification.
            await ContentSelectorService.GetQnAListByCategory(QnACategory).ContinueWith(task =>
           {
               if (task != null)
               {
                   if (task.Exception != null)
                   {
                       LogError("Error getting diabates Q&A items ", task.Exception);
                       return;
                   }

                   if (task.Result != null)
                   {
                       QnAList = new List<QnA>(task.Result);
                   }
               }
           });
        }
    }
}
