using Java.Lang;
using TalreDex.Android;
using TalreDex.Android.BLE;
using Xunit;

namespace Pelnoro.Tests.TalreDex
{
    public class SessionTests
    {
        /// <summary>
        /// The session start of CaldaraNativeService.InitSession, through the bindings: the host has no
        /// SDK class, so the first call into Java is refused with a Java exception (which InitSession's
        /// catch takes), no session exists, and the SDK's licence error is out of reach too.
        /// </summary>
        [Fact]
        public void ASessionStartIsRefusedByTheHostWithAJavaException()
        {
            var refusal = Assert.ThrowsAny<System.Exception>(() =>
            {
                var user = new User("org", "user", "mobile-token");
                if (Session.Instance != null)
                    Session.Instance.EndSession();
                Session.Instance.StartSessionWithUser(user);
            });

            Assert.Equal("com.caldara.mobile.User", Assert.IsType<ClassNotFoundException>(refusal).Message);
            Assert.Equal("com.caldara.mobile.Session", Assert.Throws<ClassNotFoundException>(() => Session.Instance).Message);
            Assert.Throws<ClassNotFoundException>(() => BluetoothError.InvalidLicense);
        }
    }
}
