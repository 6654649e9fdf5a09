using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Pages;
using Pelnoro.Tests.App.Pages;
using Pelnoro.Tests.Droid;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace Pelnoro.Tests.PelnoroDroid
{
    [Collection("View models")]
    public class StartTests
    {
        /// <summary>
        /// The start as Android makes it (MainApplication.OnCreate, then MainActivity.OnCreate):
        /// the root page, then the welcome page of a first start; and once a user has signed in (the
        /// content services read their store), every service that MainApplication, MainActivity and
        /// App registered resolves.
        /// </summary>
        [Fact]
        public async Task TheAppStartsOnTheWelcomePageWithEveryServiceItRegistered()
        {
            await using var start = await AppStart.Run();
            var root = await AppStart.OnMainLoop(() => start.CurrentPage);
            Assert.IsType<RootPage>(root);
            Assert.IsType<RootPageViewModel>(root.BindingContext);
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();

            var failures = await AppStart.OnMainLoop(() =>
            {
                var registered = (IDictionary)typeof(SimpleIoc).GetField("_interfaceToClassMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SimpleIoc.Default);
                var failed = new List<string>();
                foreach (var type in registered.Keys.Cast<Type>().ToList())
                {
                    try
                    {
                        if (!SimpleIoc.Default.GetAllInstances(type).Any())
                        {
                            failed.Add(type.Name + ": none");
                        }
                    }
                    catch (Exception e)
                    {
                        failed.Add($"{type.Name}: {e.GetBaseException()}");
                    }
                }
                return failed;
            });
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }

        /// <summary>
        /// Android's back key reaches MainActivity, which closes the popup on top through
        /// PopupNavigation: none is left behind, so the next popup of its kind opens.
        /// </summary>
        [Fact]
        public async Task TheBackKeyClosesThePopupOnTopSoTheNextOneOpens()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            void Open(string title) => IoCRegistry.Locate<IBDNavigationService>().NavigateTo<PopupTextScrollViewModel>(new Dictionary<string, string> { { "title", title }, { "text", "" } });
            string Shown() => (PopupNavigation.Instance.PopupStack.LastOrDefault()?.BindingContext as PopupTextScrollViewModel)?.TitleText;

            foreach (var title in new[] { "Terms", "Privacy" })
            {
                await MainLoop.Run(() => Open(title));
                await AppStart.Until(() => Shown() == title);
                await MainLoop.Run(() => start.Activity.OnBackPressed());
                Assert.Empty(await AppStart.OnMainLoop(() => PopupNavigation.Instance.PopupStack));
            }
        }
    }
}
