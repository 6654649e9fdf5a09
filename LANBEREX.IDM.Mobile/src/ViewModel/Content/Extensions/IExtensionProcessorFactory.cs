/*
 * Declares access to the list of custom extension processors and to one default processor.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    public interface IExtensionProcessorFactory
    {
        List<IExtensionProcessor> GetCustomProcessors();
        IExtensionProcessor GetDefaultProcessor();
    }
}
