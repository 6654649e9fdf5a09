/*
 * Holds the device ID and app version that the preprocessor service adds to its data list. Its
 * processor resolves "SystemEnvironment" tokens from that object through the base dictionary
 * lookup.
 */
using System;
using LANBEREX.Docstore;

namespace LANBEREX.IDM.Mobile.Services.Workflow.Processors
{
    public class SystemEnvironment : DocBaseModel
    {
        public string DeviceId { get; set; }
        public string AppVersion { get; set; }
    }
    public class SystemProcessor : ProcessorBase
    {
        public override Type ProcessorType
        {
            get
            {
                return typeof(SystemEnvironment);
            }
        }

        public override string MainToken
        {
            get
            {
                return "SystemEnvironment";
            }
        }
    }
}
