/*
 * Resolves "IdmUser" tokens. The preprocessor service swaps in or appends the current user
 * document, so this processor sees that user.
 */
using System;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Workflow.Processors
{
    public class UserProcessor : ProcessorBase
    {
        public override Type ProcessorType
        {
            get
            {
                return typeof(IdmUser);
            }
        }

        public override string MainToken
        {
            get
            {
                return "IdmUser";
            }
        }
    }
}
