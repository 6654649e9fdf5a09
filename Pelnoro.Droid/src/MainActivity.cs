using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Speech;
using LANBEREX.BLE.Droid;
using LANBEREX.BLE.Droid.Location;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Camera;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using Pelnoro.Droid.Services;
using Pelnoro.Droid.Views;
using Xamarin.Forms.Platform.Android;

namespace Pelnoro.Droid
{
    /// <summary>
    /// The app's activity: it starts Forms with the app (and the Android page of the forget-device
    /// popup), is the speech recognizer's listener for the speech service, hands the back key to the
    /// popups, and hands permission and activity results to the services that asked.
    /// App links (bdralrenor://) reach the app through Forms.
    /// </summary>
    [Activity(Label = "Pelnoro", MainLauncher = true, LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "bdralrenor")]
    public class MainActivity : FormsAppCompatActivity, IRecognitionListener
    {
        private SpeechToTextService _speechToTextService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            _speechToTextService = new SpeechToTextService(this);
            IoCRegistry.Register<ISpeechToTextService>(() => _speechToTextService);

            LoadApplication(App.Instance);
            // The forget-device popup has an Android page of its own.
            IoCRegistry.Locate<IBDNavigationService>().RegisterPage<ForgetModalViewModel, ForgetModalPageDroid>();
        }

        /// <summary>
        /// The back key goes to the popup on top (Rg.Plugins.Popup), which takes it or is closed;
        /// with no popup shown, Forms hands it to the page shown.
        /// </summary>
        public override void OnBackPressed()
        {
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == SpeechToTextService.REQUEST_RECORD_PERMISSION)
            {
                _speechToTextService.OnAuthPermissionReturned(_speechToTextService.GetAuthorizationStatus());
            }
            else if (requestCode == CameraPermissionManagerDroid.CameraPermissionRequestCode)
            {
                (IoCRegistry.Locate<ICameraPermissionManager>() as CameraPermissionManagerDroid)?.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            else if (requestCode == CaldaraNativeService.PERMISSION_REQUEST_CODE)
            {
                (IoCRegistry.Locate<ICaldaraNativeService>(false) as CaldaraNativeService)?.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            else if (requestCode == AndroidLocationServicesManager.LocationPermissionRequestCode)
            {
                (IoCRegistry.Locate<ILocationServicesManager>() as AndroidLocationServicesManager)?.OnRequestPermissionsResult(grantResults);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == DroidBLEManager.EnableBluetoothRadioRequestCode)
            {
                (IoCRegistry.Locate<IBluetoothManager>() as IDroidBLEManager)?.OnActivityResult(requestCode, resultCode, data);
            }
        }

        public void OnResults(Bundle results)
        {
            _speechToTextService.OnResult(results.GetStringArrayList(SpeechRecognizer.ResultsRecognition));
        }

        public void OnRmsChanged(float rmsdB)
        {
            _speechToTextService.OnRMSChanged(rmsdB);
        }

        /// <summary>
        /// A session that ends without speech ends without text.
        /// </summary>
        public void OnError(SpeechRecognizerError error)
        {
            _speechToTextService.Cancel();
        }

        public void OnBeginningOfSpeech()
        {
        }

        public void OnBufferReceived(byte[] buffer)
        {
        }

        public void OnEndOfSpeech()
        {
        }

        public void OnEvent(int eventType, Bundle @params)
        {
        }

        public void OnPartialResults(Bundle partialResults)
        {
        }

        public void OnReadyForSpeech(Bundle @params)
        {
        }
    }
}
