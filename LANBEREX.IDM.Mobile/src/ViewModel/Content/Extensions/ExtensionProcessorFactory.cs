/*
 * Builds the processors that ExtensionProcessingService takes in its constructor: a fixed list of
 * eleven custom processors and one default processor. Each call creates new instances.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Extension processor factory.
    /// </summary>
    public class ExtensionProcessorFactory : IExtensionProcessorFactory
    {
        /// <summary>
        /// Gets the custom processors.
        /// </summary>
        /// <returns>The custom processors.</returns>
        public List<IExtensionProcessor> GetCustomProcessors()
        {
            // List order is the order in which the service offers each extension to processors,
            // and ExecuteExtension runs only the first actionable one.
            var processors = new List<IExtensionProcessor>
            {
                new AddTagExtensionProcessor(),
                new DeepLinkExtensionProcessor(),
                new SaveInputExtensionProcessor(),
                new SaveContentExtensionProcessor(),
                new OpenLinkExtensionProcessor(),
                new SurveyResponseExtensionProcessor(),
                new LogBgExtensionProcessor(),
                new ChatPostExtensionProcessor(),
                new ExpandCurriculumTopicPlanExtensionProcessor(),
                new PopToHomeOpenArticleExtensionProcessor(),
                new RemoveTagExtensionProcessor()
            };

            return processors;
        }

        /// <summary>
        /// Gets the default processor.
        /// </summary>
        /// <returns>The default processor.</returns>
        public IExtensionProcessor GetDefaultProcessor()
        {
            // The service passes an extension here only when no custom processor returned a
            // payload for it.
            return new DefaultExtensionProcessor();
        }
    }
}
