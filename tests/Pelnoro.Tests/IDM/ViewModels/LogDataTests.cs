using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.ViewModel;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("LdClient")]
    public class LogDataTests
    {
        [Fact]
        public async Task ABloodGlucoseValueIsLogged()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var logData = AppHost.Open<LogDataViewModel>();
            var at = DateTimeOffset.Now.AddMinutes(-5);

            logData.LogDataCommand.Execute(new List<DataLogProperties> { new DataLogProperties { Type = LogDataType.BLOOD_GLUCOSE, Value = "123", DateTime = at } });

            var bg = AppHost.Locate<IBGEventDataService>();
            await AppHost.Until(() => bg.GetLastAsync(true).Result != null);
            Assert.Equal(123m, (await bg.GetLastAsync(true)).Quantity.ConvertTo(UnitOfMeasure.MilligramsPerDeciliter).Value);
        }
    }
}
