/*
 * Drives the account tab of a signed-in rider through the Rider helper and checks the results
 * against the store and the saved settings. One test reads every profile field, shows that a blank
 * name is refused before anything is written, saves an edit and then switches account. The other
 * opens the loyalty tab, reads the QR image's pixels back from the live view and decodes them to
 * check the user id, username and scan time. Each test builds its own Rider through SignedIn and
 * disposes it when done.
 */
using System;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Widget;
using Newtonsoft.Json.Linq;
using SolroNix.Core.ViewModels;
using Xunit;
using ZXing;

namespace SolroNix.Tests
{
    /// <summary>The account tab of a registered, signed-in rider: the profile page and the loyalty card.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Every test starts from the same point: signed in, sent home and then into the account
        /// header, so Screen already shows the profile page.
        /// </summary>
        static Rider SignedIn()
        {
            var rider = new Rider();
            rider.SignIn();
            rider.Run("home", "tap accountHeader");
            return rider;
        }

        [Fact]
        public void ProfileShownValidatedAndUpdated()
        {
            using (var rider = SignedIn())
            {
                var screen = rider.Screen;
                foreach (var line in new[] { "TabPageIndicator #indicator: [Account] | Loyalty", "TextView #email: aisyah@example.com",
                    "EditText #name: Nur Aisyah Hamid", "EditText #birthday: 14 May 1992", "MvxSpinner #sex: Female",
                    "MvxSpinner #state: Johor", "MvxSpinner #city: Johor Bahru", "EditText #address1: 12 Jalan Molek 2/3",
                    "EditText #address2: Taman Molek", "EditText #postcode: 81100" })
                {
                    // Assert.Contains on a string looks for a substring, so each expected line may
                    // appear anywhere in the rendered screen, in any order.
                    Assert.Contains(line, screen);
                }

                // The account record is fetched once and read again after each step, so later
                // asserts see whatever the app wrote back to the store.
                var account = rider.Store.Accounts.Single(a => a.Id == "acc-aisyah");
                // Typing with nothing after the field name clears it; the stored name staying the
                // same shows that a failed validation sends nothing.
                screen = rider.Run("type name ", "tap updateProfile");
                Assert.Contains("TextView #nameError: Name is required", screen);
                Assert.Equal("Nur Aisyah Hamid", account.Name);

                screen = rider.Run("type name Aisyah Hamid", "type address1 5 Jalan Molek 1/1", "tap updateProfile");
                Assert.Contains("Toast: Your profile have been updated", screen);
                // Fields the edit did not touch (gender id, city, second address line, postcode)
                // must come back unchanged alongside the edited ones.
                Assert.Equal(("Aisyah Hamid", "8413b5d5-d1a1-49b0-87e2-2c198e0562ff", "city-jb", "5 Jalan Molek 1/1", "Taman Molek", "81100"),
                    (account.Name, account.GenderId, account.CityId, account.Address1, account.Address2, account.Postcode));
                // The new name and first address line must also reach the persisted settings, not
                // only the store.
                Assert.Equal(("Aisyah Hamid", "5 Jalan Molek 1/1"), (BaseViewModel.Settings.Name, BaseViewModel.Settings.Address1));

                Assert.Contains("Title: Log In or Sign Up", rider.Run("tap switchAccount"));
            }
        }

        [Fact]
        public void LoyaltyCardQrCarriesSignedInUser()
        {
            using (var rider = SignedIn())
            {
                Assert.Contains("TabPageIndicator #indicator: Account | [Loyalty]", rider.Run("tab 1"));
                var bitmap = ((BitmapDrawable)((ImageView)rider.Device.FindView("QRCodeImage")).Drawable).Bitmap;
                var pixels = new int[bitmap.Width * bitmap.Height];
                bitmap.GetPixels(pixels, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
                // Each ARGB pixel is cut to its low byte, the blue channel; for a black and white
                // code that equals the grey level, giving the one-byte-per-pixel plane the
                // luminance source reads.
                var gray = pixels.Select(p => (byte)(p & 0xFF)).ToArray();
                // The crop covers the whole bitmap, and the final false means the image is not
                // mirrored horizontally.
                var result = new BarcodeReaderGeneric().Decode(new PlanarYUVLuminanceSource(gray, bitmap.Width, bitmap.Height, 0, 0, bitmap.Width, bitmap.Height, false));

                var json = JObject.Parse(result.Text);
                Assert.Equal("acc-aisyah", (string)json["userId"]);
                Assert.Equal("aisyah@example.com", (string)json["username"]);
                // The scan time only has to fall between five minutes before now and one minute
                // after, which allows for a slow run while still failing on an old stamp.
                Assert.InRange(DateTime.Parse((string)json["scantime"]), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1));
            }
        }
    }
}
