/*
 * Typed publish-subscribe contract: subscribers register a callback for each message type, Send
 * delivers a message and returns a bool, and subscribers can unregister from one type or from all
 * of them.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace LANBEREX.IDM.Mobile.Messages
{
    public interface IMessageQueue
    {
        bool Send<TMessageType>(TMessageType msg);

        void Register<TMessageType>(object subscriber, Action<TMessageType> callback);

        void Unregister<TMessageType>(object subscriber);

        void Unregister(object subscriber);
    }
}
