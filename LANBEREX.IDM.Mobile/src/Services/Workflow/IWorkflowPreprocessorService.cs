/*
 * Declares processing of a string or a Dialog against a list of data objects; only the string form
 * returns a result.
 */
using System.Collections.Generic;
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Services.Workflow
{
    public interface IWorkflowPreprocessorService
    {
        string ProccessString(List<object> data, string str);
        void ProccessDialog(List<object> data, Dialog dialog);
    }
}
