/*
 * Checks that a scanned code opens its workflow once. The code is resolved through synced
 * documents: a reference lookup maps the code to a workflow id, and a content master lookup
 * publishes that workflow for US/en-US. A recording navigation fake collects each `NavigateTo`
 * target. A second test checks that the static `ExternalDeepLinker` keeps a decoded deferred-link
 * target only when the link is flagged as a deep link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.QrCode;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Pelnoro.Tests.IDM
{
    [Collection("LdClient")]
    public class QrAndDeepLinkTests
    {
        [Fact]
        public async Task AScannedCodeOpensItsWorkflowOnceAndAnUnknownCodeIsRefused()
        {
            using var services = new IdmServices();
            var opened = new List<object>();
            IoCRegistry.Register<IBDNavigationService>(() => Device.Make<IBDNavigationService>((name, a) =>
            {
                // Only `NavigateTo` calls are recorded, each as its first argument (the parameter
                // dictionary).
                if (name == "NavigateTo") opened.Add(a[0]);
                return null;
            }));
            IoCRegistry.Register<IQRCodeHandler, QRCodeHandlerService>();
            // Synced content: the workflow, its content master entry and the code's reference lookup.
            var workflow = new WorkflowDoc { Root = new Dialog(JObject.Parse(@"{""sys"":{""id"":""w1"",""revision"":1},""language"":""en-US"",""country"":[""US""],""prompt"":""Welcome to the program""}"))};
            // The document id is built from the content id and the language, and the content
            // master entry is published under that id.
            workflow.Id = WorkflowDoc.CreateId("w1", "en-US");
            var lookup = new ContentMasterLookup("US");
            lookup.Publish(workflow.Id, "en-US", "US", new List<string> { "US" }, "workflow");
            var codes = new ReferenceLookup("US");
            // The lookup table maps the exact scanned text to values whose `ValueContextIds` name
            // the workflow "w1".
            codes.Lut["PELNORO-QR-1"] = new List<ReferenceLookup.ReferenceLookupValue> { new ReferenceLookup.ReferenceLookupValue { ValueContextIds = "w1" } };
            services.Repo.Save(workflow);
            services.Repo.Save(lookup);
            services.Repo.Save(codes);

            var qr = services.Get<IQRCodeHandler>();
            await qr.HandleQRCodeAction("PELNORO-QR-1");

            // `IsType` demands exactly this dictionary type, and `Single` fails if the scan
            // navigated more than once.
            var parameters = Assert.IsType<Dictionary<WorkflowNavigationParameters, object>>(Assert.Single(opened));
            Assert.Equal("w1", ((DisplayedQuiz)parameters[WorkflowNavigationParameters.Workflow]).Workflow.ContentId);
            // The value is boxed in the dictionary, so it is compared as an object against false.
            Assert.Equal(false, parameters[WorkflowNavigationParameters.CanGoBack]);

            await Assert.ThrowsAsync<QRParsingException>(() => qr.HandleQRCodeAction("UNKNOWN-CODE"));
            // Text wrapped around a known code is refused as well.
            await Assert.ThrowsAsync<QRParsingException>(() => qr.HandleQRCodeAction("https://example.com/PELNORO-QR-1"));
            // Neither refusal added a navigation.
            Assert.Single(opened);
        }

        [Fact]
        public void ADeferredDeepLinkKeepsItsDecodedTargetOnlyWhenMarkedAsADeepLink()
        {
            // The linker's state is static and outlives each test, so it is cleared first.
            ExternalDeepLinker.Reset();
            // Without `af_deeplink=true`, `AddLink` returns false and nothing is kept to consume.
            Assert.False(ExternalDeepLinker.AddLink(new Uri("https://pelnoro.onelink.example/abc?pid=email&af_dp=pelnoro%3A%2F%2Farticle%2F42")));
            Assert.Null(ExternalDeepLinker.Consume());

            Assert.True(ExternalDeepLinker.AddLink(new Uri("https://pelnoro.onelink.example/abc?pid=email&af_dp=pelnoro%3A%2F%2Farticle%2F42&af_deeplink=true")));
            // `Consume` returns `af_dp` percent-decoded: `%3A%2F%2F` becomes `://`.
            Assert.Equal("pelnoro://article/42", ExternalDeepLinker.Consume());
            ExternalDeepLinker.Reset();
            Assert.Null(ExternalDeepLinker.Consume());
        }
    }
}
