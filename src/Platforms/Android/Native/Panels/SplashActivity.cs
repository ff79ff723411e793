/*
 * Shows the splash layout briefly at launch: it fixes the screen orientation first, then waits and
 * starts MainActivity with no transition animation.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
namespace telreTec
{
    /// <summary>
    /// NoHistory keeps this activity out of the back stack, so pressing back from MainActivity does
    /// not return to the splash.
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = false, NoHistory = true, Exported = true)]
    public class SplashActivity : Activity
    {
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // pra não ficar de cabeça pra baixo quando girar pra horizontal
            if (DeviceDisplay.MainDisplayInfo.Width > DeviceDisplay.MainDisplayInfo.Height)
            {
                // Only a landscape display at 90 degrees stays landscape; any other landscape
                // rotation is forced to portrait.
                if (DeviceDisplay.MainDisplayInfo.Rotation == DisplayRotation.Rotation90)
                    RequestedOrientation = ScreenOrientation.Landscape;
                else
                    RequestedOrientation = ScreenOrientation.Portrait;
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.Splash);
            // OnCreate returns to Android at this await, and the 650 ms pause keeps the splash on
            // screen.
            await Task.Delay(650);
            this.StartActivity(typeof(MainActivity));
            this.OverridePendingTransition(0, 0);
        }
    }
}
