/*
 * A Xamarin.Forms Ticker whose timer hooks do nothing and which reports the system timer as
 * disabled, so no platform timer ever drives it. Dispose has nothing to release.
 */
using System;
using Xamarin.Forms.Internals;

namespace ALVITIA.PlatformAndroid
{
    public class MockAndroidTicker : Ticker, IDisposable
    {
        #region Public Methods

        public void Dispose()
        {
        }

        #endregion


        #region Protected Methods

        protected override void DisableTimer()
        {
        }


        protected override void EnableTimer()
        {
        }

        #endregion

        #region Public Properties

        public override bool SystemEnabled => false;

        #endregion
    }
}
