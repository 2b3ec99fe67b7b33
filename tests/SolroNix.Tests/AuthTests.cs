/*
 * Exercises the ways in from the sign-in screen: Google and Facebook sign-in through the
 * registration form to the planner, email log-in validation, sign-up with password confirmation
 * and a taken email, log-in of an account that exists but is unregistered, and the terms and Home
 * buttons. Each test gets a fresh Rider whose Store holds the server's accounts, so a test can
 * seed or edit records before acting and read back what the app sent. Logged returns the request
 * log of the given steps, which lets tests check the method and path and that no password= text is
 * sent.
 */
using System.Linq;
using SolroNix.Services;
using Xunit;

namespace SolroNix.Tests
{
    /// <summary>The sign-in screen's ways in: providers, email log-in, sign-up, registration, terms and Home.</summary>
    public class AuthTests
    {
        [Theory]
        [InlineData("googleLogin", "Google:104201", "Aminah Rahman")]
        [InlineData("facebookLogin", "Facebook:558310", "Lim Wei Jie")]
        public void ProviderSignInRegistersThenGoesStraightToPlanner(string button, string id, string name)
        {
            using (var rider = new Rider())
            {
                // The provider user's email is set before the tap so registration starts from a
                // known address whose four-letter top-level domain the email rule has to accept.
                rider.Store.ProviderUsers.Single(u => u.UserId == id).Email = "rider@mail.example.info";
                Assert.Contains("Title: Fill up your details", rider.Run("tap " + button));

                // Without a birthday nothing is sent.
                var screen = rider.Run("tap completeRegistration");
                Assert.Contains("TextView #birthdayError: Birthday is required", screen);
                // The account already exists in the store after the provider tap, but it stays
                // unregistered while the form fails validation.
                Assert.False(rider.Store.Accounts.Single(a => a.Id == id).IsRegistered);

                // Spinner items are chosen by index; these state and city indices must map to the
                // Selangor and Petaling Jaya ids asserted below.
                rider.Run("tap birthday", "date 1990-03-07", "item sex 1", "item state 3", "item city 1");
                Assert.Contains("Title: Journey Planner", rider.Run("tap completeRegistration"));
                var account = rider.Store.Accounts.Single(a => a.Id == id);
                Assert.True(account.IsRegistered);
                // Birthday is nullable on the account, hence the ?. before formatting it.
                Assert.Equal((name, "1990-03-07", "8413b5d5-d1a1-49b0-87e2-2c198e0562ff", "city-pj", "state-selangor"),
                    (account.Name, account.Birthday?.ToString("yyyy-MM-dd"), account.GenderId, account.CityId, account.StateId));

                // The account tab shows the chosen state and city and takes the update.
                var accountTab = rider.Run("home", "tap accountHeader");
                Assert.Contains("MvxSpinner #state: Selangor", accountTab);
                Assert.Contains("MvxSpinner #city: Petaling Jaya", accountTab);
                // Saving with no changes must still pass validation, so every field the tab loaded
                // from the new registration has to be valid.
                Assert.Contains("Toast: Your profile have been updated", rider.Run("tap updateProfile"));

                // Signed out and in again, the registered account goes straight to the planner.
                rider.Run("tap switchAccount");
                // The same provider button now skips the form, because the account is already
                // registered.
                Assert.Contains("Title: Journey Planner", rider.Run("tap " + button));
            }
        }

        [Fact]
        public void EmailLogInRejectsMalformedEmailAndWrongPassword()
        {
            using (var rider = new Rider())
            {
                // The address has no top-level domain, so the field error shows and no dialog
                // opens.
                var screen = rider.Run("tap emailLogin", "type email aisyah@example", "type password ride1234", "tap login");
                Assert.Contains("TextView #emailError: Please enter a valid Email address", screen);
                Assert.Empty(rider.Device.Dialogs);

                var log = rider.Logged("type email aisyah@example.com", "type password wrong", "tap login");
                Assert.Contains("POST /api/Account", log);
                // The request must not carry the password as password= text, so it cannot travel
                // as a query string or form field of that name.
                Assert.DoesNotContain("password=", log);
                screen = rider.Screen;
                Assert.Contains("Invalid email or password", screen);
                // After a rejected log-in the rider stays on the email screen with the error
                // shown.
                Assert.Contains("Title: Login with Email", screen);
            }
        }

        [Fact]
        public void SignUpCreatesAccountAndOpensRegistrationAndRefusesTakenEmail()
        {
            using (var rider = new Rider())
            {
                var screen = rider.Run("tap emailSignUp", "type email aisyah@example.com", "type password abc123",
                    "type txtConfirmPassword abc12", "tap signUp");
                Assert.Contains("TextView #confirmPasswordError: Passwords do not match", screen);

                screen = rider.Run("type txtConfirmPassword abc123", "tap signUp");
                // The seeded account already uses this email, so the server refuses and the store
                // still holds exactly one account with it.
                Assert.Contains("Failed to sign up. Email Address already exist!", screen);
                Assert.Single(rider.Store.Accounts, a => a.Email == "aisyah@example.com");

                rider.Run("tap Ok", "type email new.rider@example.com");
                // Go on the confirmation field submits sign-up just as the button does, and the
                // log must still hold no password= text.
                Assert.DoesNotContain("password=", rider.Logged("key txtConfirmPassword Go"));
                screen = rider.Screen;
                Assert.Contains("Title: Fill up your details", screen);
                var account = rider.Store.Accounts.Single(a => a.Email == "new.rider@example.com");
                // The store holds the password as typed, so it did reach the server, just not as
                // password= text.
                Assert.Equal("abc123", account.Password);
                Assert.False(account.IsRegistered);
            }
        }

        [Fact]
        public void EmailLogInOfUnregisteredAccountFillsFormAndSendsItsAddress()
        {
            using (var rider = new Rider())
            {
                // An account with an address and location but no birthday and not registered, so
                // log-in must open the registration form rather than the planner.
                rider.Store.Accounts.Add(new Account { Id = "acc-hafiz", Name = "Hafiz Osman", Email = "hafiz@example.com", Password = "pj2024",
                    Address1 = "3 Jalan SS2/24", Postcode = "47300", CityId = "city-pj", StateId = "state-selangor" });
                var screen = rider.Run("tap emailLogin", "type email hafiz@example.com", "type password pj2024", "tap login");
                Assert.Contains("Title: Fill up your details", screen);
                // The form is filled from the account, so the state and city spinners show its
                // saved values.
                Assert.Contains("MvxSpinner #state: Selangor", screen);
                Assert.Contains("MvxSpinner #city: Petaling Jaya", screen);

                Assert.Contains("Title: Journey Planner", rider.Run("tap birthday", "date 1990-03-07", "item sex 0", "tap completeRegistration"));
                var account = rider.Store.Accounts.Single(a => a.Id == "acc-hafiz");
                // Completing registration after choosing only birthday and sex must keep the
                // address, postcode, city and state that were filled in.
                Assert.Equal(("3 Jalan SS2/24", "47300", "city-pj", "state-selangor"), (account.Address1, account.Postcode, account.CityId, account.StateId));
            }
        }

        [Fact]
        public void TermsOpenInBrowserAndHomeOpensNews()
        {
            using (var rider = new Rider())
            {
                Assert.Contains("Browser: http://www.transit-authority.example", rider.Run("tap legal"));
                Assert.Contains("Title: News", rider.Run("tap homeButton"));
            }
        }

        [Fact]
        public void EmailPatternAndNameLengthRules()
        {
            using (var rider = new Rider())
            {
                rider.Run("tap emailLogin");
                // Each pair is an email and whether it should pass; the failing cases are a
                // missing top-level domain, a one-letter top-level domain and a space.
                foreach (var (email, valid) in new[] { ("a.b-c@mail.com.my", true), ("rider@example", false),
                    ("rider@example.c", false), ("rider@mail.example.info", true), ("ri der@example.com", false) })
                {
                    var screen = rider.Run("type email " + email, "type password " + email);
                    // A valid email leaves the error empty, which renders as the label followed
                    // directly by a line break.
                    Assert.Equal(valid, screen.Contains("TextView #emailError: \n"));
                }

                // Back returns to the sign-in screen, and the Google button opens the registration
                // form where the name rules are checked.
                rider.Run("back", "tap googleLogin");
                // Clearing a typed name brings back the required error.
                Assert.Contains("TextView #nameError: Name is required", rider.Run("type name a", "type name "));
                // 150 characters is the longest name accepted; 151 gets the length error.
                Assert.Contains("TextView #nameError: \n", rider.Run("type name " + new string('a', 150)));
                Assert.Contains("Name must not exceed 150 characters", rider.Run("type name " + new string('a', 151)));
            }
        }
    }
}
