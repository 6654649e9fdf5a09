/*
 * Wraps the MVVM Light SimpleIoc default container with logging. The Register overloads unregister
 * first, so registering again replaces the earlier registration. Interface registrations also
 * record a cleanup action, which UnregisterServiceInstances later runs to drop the created
 * instances. Locate and LocateAll resolve services, with flags that choose between throwing,
 * logging, and returning null or an empty list. DestroyViewModels finds view model types by
 * reflection, calls their Cleanup method and unregisters them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Extensions.Logging;

namespace LANBEREX.IDM.Mobile.Utils.MVVMLight
{
    public class IoCRegistry
    {
        /// <summary>
        /// An entry is appended on every Register&lt;TInterface, TClass&gt; call, so registering
        /// the same pair twice queues its cleanup twice.
        /// </summary>
        public static List<Action> UnregisterServiceActionList = new List<Action>();

        public static void Register<TClass>() where TClass : class
        {
            // --- Log Needs to go very early, so we use info services for logging
            Logging.Info("Registering Service " + typeof(TClass).Name);
            // Unregistering first lets a second registration of the same class replace the first.
            SimpleIoc.Default.Unregister<TClass>();
            SimpleIoc.Default.Register<TClass>();
        }

        public static void Register<TClass>(Func<TClass> factory) where TClass : class
        {
            Logging.Info("Registering Factory Service " + typeof(TClass).Name);

            SimpleIoc.Default.Unregister<TClass>();
            SimpleIoc.Default.Register(factory: factory);
        }

        public static void Register<TInterface, TClass>() where TInterface : class where TClass : class, TInterface
        {
            Logging.Info("Registering " + typeof(TInterface).Name + " Service as " + typeof(TClass).Name);

            SimpleIoc.Default.Unregister<TClass>();
            SimpleIoc.Default.Register<TInterface, TClass>();

            // Queued for UnregisterServiceInstances; it leaves the type mapping in place and
            // unregisters each instance the container has created for TInterface.
            UnregisterServiceActionList.Add(() =>
            {
                try
                {
                    Logging.Info("Unregistering instance of " + typeof(TInterface).Name + " ");
                    // Returning here keeps IConfigBuilder instances alive through
                    // UnregisterServiceInstances.
                    if (typeof(TInterface) == typeof(Config.IConfigBuilder)) //Weird one-off case to disable unregistering of the IConfigBuilder
                        return;
                    
                    //Unregister the Service AND Unregister Instances
                    var serviceInstanceList = new List<TInterface>(SimpleIoc.Default.GetAllCreatedInstances<TInterface>());
                    if (serviceInstanceList != null && serviceInstanceList.Any())
                    {
                        foreach (var serviceInstance in serviceInstanceList)
                        {
                            SimpleIoc.Default.Unregister(serviceInstance);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged at Info and swallowed, so one service does not stop the
                    // remaining actions.
                    Logging.Info("Error adding instance " + typeof(TInterface).Name + " to servicelist");
                }
                    
            });

        }

        public static void UnregisterServiceInstances()
        {
            try
            {
                foreach (var unregisterFunction in UnregisterServiceActionList)
                { //Unregister the Service AND Unregister Instances
                    // Runs the actions in the order they were registered.
                    unregisterFunction.Invoke();
                }
            }
            catch (Exception e)
            {
                Logging.Info("Error registering service instances");
            }
        }

        public static void RegisterMulti<TInterface, TClass>(string name) where TInterface : class where TClass : class, TInterface
        {
            Logging.Info("Registering " + typeof(TInterface).Name + " Service as " + typeof(TClass).Name);
            SimpleIoc.Default.Register<TClass>();

            // Keyed TInterface lookups resolve through TClass's own registration, so every name
            // registered this way for the same TClass returns the same cached instance.
            SimpleIoc.Default.Register<TInterface>(() => SimpleIoc.Default.GetInstance<TClass>(), name);
        }

        public static void Unregister<TInterface>() where TInterface : class
        {
            // Returns silently when nothing is registered.
            if (!SimpleIoc.Default.IsRegistered<TInterface>())
                return;

            Logging.Info("Unregistering service " + typeof(TInterface).Name + " ");
            SimpleIoc.Default.Unregister<TInterface>();
        }

        public static void UnregisterInstance<TInterface>(TInterface instance) where TInterface : class
        {
            if (!SimpleIoc.Default.IsRegistered<TInterface>())
                return;

            Logging.Info("Unregistering instance of " + typeof(TInterface).Name + " ");
            SimpleIoc.Default.Unregister<TInterface>(instance);
        }

        /// <summary>
        /// With register set, an unregistered concrete T is registered on the spot before lookup.
        /// ignoreException, bestEffort, isOptional and throwOnError: false each return null instead
        /// of throwing; logOnError logs a failure that is not thrown; resolveNewInstance builds a
        /// new instance instead of returning the cached one.
        /// </summary>
        public static T Locate<T>(bool throwExceptionIfNotFound = true, bool register = false, bool ignoreException = false,
            bool throwOnError = true, bool bestEffort = false, bool isOptional = false, bool logOnError = false,
            bool resolveNewInstance = false) where T : class
        {
            // Throwing requires throwExceptionIfNotFound and throwOnError both true, and
            // ignoreException, bestEffort and isOptional all false; any other combination makes
            // this false. For example, Locate<T>(isOptional: true) gives false, so a failure
            // returns null and is logged only if logOnError is set.
            throwExceptionIfNotFound &= throwOnError && !ignoreException && !bestEffort && !isOptional;
            if (register && !SimpleIoc.Default.IsRegistered<T>()) Register<T>();

            try
            {
                // GetInstanceWithoutCaching builds a new object and leaves the cached one
                // untouched.
                return resolveNewInstance ? SimpleIoc.Default.GetInstanceWithoutCaching<T>() : SimpleIoc.Default.GetInstance<T>();
            }
            catch (Exception e)
            {
                // Logs when the call is about to throw, or when logOnError asks for it.
                if (throwExceptionIfNotFound || logOnError)
                {
                    Logging.Error("Could not retrieve type from IoC [" + typeof(T).Name + "]", e);
                }
                if (throwExceptionIfNotFound)
                {
                    throw e;
                }
            }
            return null;
        }

        public static IEnumerable<T> LocateAll<T>(bool throwExceptionIfNotFound = true)
        {
            try
            {
                // On failure, throwExceptionIfNotFound decides between logging and rethrowing, or
                // returning an empty list.
                return SimpleIoc.Default.GetAllInstances<T>();
            }
            catch (Exception e)
            {
                if (throwExceptionIfNotFound)
                {
                    Logging.Error("Could not retrieve all types from IoC [" + typeof(T).Name + "]", e);
                    throw e;
                }
            }
            return new List<T>();
        }
        public static void DestroyViewModels()
        {
            var baseViewModelType = typeof(LANBEREX.IDM.Mobile.ViewModel.BaseBDViewModel);

            List<Type> models = new List<Type>();

            try
            {
                // Collects every exported concrete class in the base view model's assembly that
                // derives from it.
                models = baseViewModelType.Assembly.GetExportedTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(baseViewModelType)).ToList();
            }
            catch (System.Reflection.ReflectionTypeLoadException rtle)
            {
                //Do not rethrow here; use the types that did load and log what failed
                //https://stackoverflow.com/questions/7889228/reflectiontypeloadexception-what-does-it-mean-and-how-to-prevent-it/26666015#26666015
                models = rtle.Types?.ToList();


                var loaderExceptions = rtle.LoaderExceptions;
                Dictionary<string, object> failures = new Dictionary<string, object>();
                if (rtle.LoaderExceptions != null)
                {
                    int x = 0;
                    foreach (var s in rtle.LoaderExceptions)
                    {
                        // Keys follow loader order, such as ldEx[0] then ldEx[1]; the same pairs
                        // go into the log extras and into the exception's Data.
                        var key = string.Format("ldEx[{0}]", x);
                        var value = s.ToString();
                        failures.Add(key, value);
                        rtle.Data.Add(key, value);
                        x += 1;
                    }

                }

                Logging.Error("Failure during ViewModel reflection", rtle, extras: failures);

            }

            // After a partial type load, the list holds nulls for types that failed; these fail
            // inside the per-model try and are skipped.
            if (models != null && models.Count > 0)
            {
                var methodName = "Cleanup";

                    foreach (var model in models)
                {
                    try
                    {
                        // Resolves the view model through the container, which creates it if the
                        // type is registered but has no instance yet.
                        var instance = SimpleIoc.Default.GetInstance(model);
                        var method = model.GetMethod(methodName);
                        var paramers = method?.GetParameters();
                        // The ParameterInfo array doubles as the argument list, which is empty
                        // when Cleanup takes no parameters.
                        method.Invoke(instance, paramers);

                        // Picks the first generic method named Unregister that reflection returns
                        // and calls it for this type with no arguments.
                        SimpleIoc.Default.GetType()
                            .GetMethods()
                            .Where(x => x.Name == "Unregister")
                            .FirstOrDefault(x => x.IsGenericMethod)
                            .MakeGenericMethod(model)
                            .Invoke(SimpleIoc.Default, null);
                    }
                    catch (Exception e)
                    {
                        //We catch and suppress this exception.  We are just attempting to clean up the singleton data and we are doing it best effort
                    }
                }
            }
        }
    }
}
