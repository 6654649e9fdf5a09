/*
 * Generic result carrier: the constructor stores typeof(TViewModel) in the read-only
 * ViewModelSourceType, alongside a settable Result of type TResult.
 */
using System;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class ViewModelResultMessage<TViewModel, TResult>
    {
        public Type ViewModelSourceType { get; }

        public TResult Result { get; set; }

        public ViewModelResultMessage(TResult result)
        {
            ViewModelSourceType = typeof(TViewModel);
            Result = result;
        }
    }
}
