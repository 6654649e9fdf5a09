/*
 * Resolves "MedicalInsight" tokens for MedicalInsight data, using the base class dictionary lookup
 * unchanged for both prompts and choices.
 */
using System;
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Services.Workflow.Processors
{
    public class MedicalInsightProcessor : ProcessorBase
    {
        public override Type ProcessorType
        {
            get
            {
                return typeof(MedicalInsight);
            }
        }

        public override string MainToken
        {
            get
            {
                return "MedicalInsight";
            }
        }

    }
}
