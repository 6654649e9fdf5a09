using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// Manages instantiated ReportBuilders. Any object that wishes to subscribe to characteristic changed
    /// report builders need to be registered in the repository. 
    /// </summary>
    public class IddUpdateReportBuilderRepository : IIddUpdateReportBuilderRepository
    {
        /// <summary>
        /// Each consumer type maps to builders of distinct runtime types. This uses a plain
        /// Dictionary, so concurrent callers need outside locking.
        /// </summary>
        private readonly IDictionary<Type, List<IIddUpdateReportBuilder>> _builderMap;

        public IddUpdateReportBuilderRepository()
        {
            _builderMap = new Dictionary<Type, List<IIddUpdateReportBuilder>>();
        }

        /// <summary>
        /// Will create a set of report builders based off the registered builders corresponding to the given type.
        /// 
        /// The generated report builders will build the report and fire the correct event for the registered builders.
        /// </summary>
        /// <param name="callback">Characteristic change event received from the IDD</param>
        /// <param name="consumer">Type of the report builder to be retrieved</param>
        public List<IIddRequestReport> BuildReportFromCallback(CharacteristicChangedCallback callback, Type consumer)
        {
            var reports = new List<IIddRequestReport>();

            // Every builder sees every callback, so the list keeps nulls to preserve one entry per
            // builder in registration order.
            if (_builderMap.TryGetValue(consumer, out var builders))
            {
                // build reports from builders
                foreach (IIddUpdateReportBuilder b in builders)
                {
                    var report = b.BuildReportFromCallback(callback);
                    reports.Add(report);
                }
                return reports;
            }
            
            // An unregistered consumer is an error rather than an empty result.
            throw new KeyNotFoundException($"Not register builder for type {consumer} could be found");

        }

        public void RegisterBuilder(Type consumer, IIddUpdateReportBuilder builder)
        {
            if (builder == null || consumer == null)
            {
                throw new ArgumentNullException("Cannot register null consumer or builder");
            }
            
            if (_builderMap.ContainsKey(consumer))
            {
                var builders = _builderMap[consumer];
                
                // edge case - do nothing if a reportbuilder of the same type is being registered
                if (builders.Any(x => x.GetType() == builder.GetType())) return;
                else builders.Add(builder);
            }
            else
            {
                var newBuilders = new List<IIddUpdateReportBuilder>();
                newBuilders.Add(builder);
                _builderMap.Add(consumer, newBuilders);
            }
        }

        public bool DeregisterBuilder(Type consumer)
        {
            if (consumer == null)
            {
                throw new ArgumentNullException("Cannot Deregister null consumer");
            }

            return _builderMap.Remove(consumer);
        }
    }
}
