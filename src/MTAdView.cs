/*
 * Empty class with only a parameterless constructor; it holds no state or behavior.
 */
using Xamarin.Forms;
using Android.Gms.Ads;
using Encrypt_Files;

namespace Encrypt_Files
{
    public class MTAdView 
    {
        
        public MTAdView()
        {
        }
    }

}
