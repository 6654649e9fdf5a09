/*
 * Resolves "Tip" tokens for Tip data, using the base class dictionary lookup unchanged for both
 * prompts and choices.
 */
using System;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Workflow.Processors
{
    public class TipProcessor : ProcessorBase
    {
        public override Type ProcessorType
        {
            get
            {
                return typeof(Tip);
            }
        }

        public override string MainToken
        {
            get
            {
                return "Tip";
            }
        }
    }
}
