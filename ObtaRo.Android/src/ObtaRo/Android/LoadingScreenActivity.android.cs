using Android.App;
using Android.OS;
using System.Threading.Tasks;

//
// Launch screen provided.
// Can be a simple page or just
// a static image.
//
namespace ObtaRo.Android
{
    /// <summary>
    /// The splash screen is held in landscape. It handles screen size and orientation changes
    /// itself, so it is not recreated while the delay is running.
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Landscape)]
    public class LoadingScreenActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            //call base oncreate method 
            base.OnCreate(bundle);

            //start up method
            StartUp();
        }

        /// <summary>
        /// async void is used because this is called from OnCreate. The delay does not block the UI
        /// thread, and the activity switch is sent back to the UI thread.
        /// </summary>
        private async void StartUp()
        {
            //wait 2 seconds before executing what ever is in the task
            await Task.Delay(2000);
            //run close the splash screen and start the main activity.
            RunOnUiThread(() =>
            {
                //start the main activity
                StartActivity(typeof(MainActivity));
                //finish the splash page activity so it cant be returned to.
                Finish();
            });
        }
    }
}
