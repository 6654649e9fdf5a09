/*
 * Adapts a SimpleIoc container to CommonServiceLocator: ServiceLocatorImplBase calls the two
 * overrides, and each passes the type and key straight to the container, so lookups resolve
 * exactly as the container's own do.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace LANBEREX.IDM.Mobile.Utils.MVVMLight
{
    /// <summary>
    /// Serves CommonServiceLocator's <see cref="ServiceLocator"/> from a <see cref="SimpleIoc"/>
    /// container.
    /// </summary>
    public class SimpleIocLocatorProvider : ServiceLocatorImplBase
    {
        /// <summary>
        /// Held for the provider's lifetime; every lookup goes to this one container.
        /// </summary>
        private readonly SimpleIoc ioc;

        public SimpleIocLocatorProvider(SimpleIoc ioc)
        {
            this.ioc = ioc;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return ioc.GetInstance(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return ioc.GetAllInstances(serviceType);
        }
    }
}
