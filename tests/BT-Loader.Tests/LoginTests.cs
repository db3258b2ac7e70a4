using Android.App;
using Android.Widget;
using Xunit;
using Id = BlueLoader.Resource.Id;

namespace BlueLoader.Tests
{
    public class LoginTests : AppTest
    {
        static bool Remembered { get { return Read(() => Host.Front.FindViewById<CheckBox>(Id.rememberMe).Checked); } }

        [Fact]
        public void StartFillsInTheRememberedLogin()
        {
            // RememberMe is stored as the string "true", not a bool.
            LoginRepository.SaveLogin(new LoginClass(-1, "manager", "4711", "gate-keeper", "true"));
            Start();
            Assert.Equal("BT Loader", Title);
            Assert.Equal(new[] { "manager", "4711", "gate-keeper" }, new[] { Text(Id.userNameEdit), Text(Id.combCodeEdit), Text(Id.passwordEdit) });
            Assert.True(Remembered);
            Assert.True(Shown(Id.loginButton));
        }

        [Fact]
        public void LogInListsTheComplexesSortedAndRemembersTheLogin()
        {
            Start();
            // The box starts unticked, since no login is saved; this click ticks it.
            Host.Click(Id.rememberMe);
            LogIn();
            Assert.Contains("Login Successful.", Toasts());
            Assert.False(Shown(Id.loginButton) || Shown(Id.userNameEdit) || Shown(Id.password));
            // Sorted by name; the ids in brackets are not in order.
            Assert.Equal(new[] { "Acacia Gardens (11)", "Marula Heights (12)", "Willow Court (10)" }, Rows(Id.complexSpin));
            Assert.True(Shown(Id.complexSearchEdit) && Shown(Id.complexContinue));
            var saved = LoginRepository.GetLogin();
            Assert.Equal(new[] { "manager", "4711", "gate-keeper", "true" }, new[] { saved.Username, saved.CombCode, saved.Password, saved.RememberMe });
        }

        [Fact]
        public void LogInWithoutRememberMeClearsTheSavedLogin()
        {
            LoginRepository.SaveLogin(new LoginClass(-1, "manager", "4711", "gate-keeper", "true"));
            Start();
            // Here Start has ticked the box from the saved login, so this click unticks it.
            Host.Click(Id.rememberMe);
            LogIn();
            // The app is relaunched within one test; Dispose stops it again afterwards.
            Host.Stop();
            Start();
            Assert.Equal(new[] { "", "", "" }, new[] { Text(Id.userNameEdit), Text(Id.combCodeEdit), Text(Id.passwordEdit) });
            Assert.False(Remembered);
        }

        [Fact]
        public void AnEmptyFieldDoesNothing()
        {
            Start();
            Host.Type(Id.userNameEdit, "manager");
            // The comb code is left empty.
            Host.Type(Id.passwordEdit, "gate-keeper");
            Host.Click(Id.loginButton);
            Assert.True(Shown(Id.loginButton));
            Assert.Empty(Toasts());
            Assert.Null(LoginRepository.GetLogin());
        }

        [Theory]
        [InlineData("manager", "wrong", "Invalid username, comb code or password.")]
        [InlineData("leaver", "old-times", "Not an active user profile.")]
        public void ARefusedLoginSaysWhy(string username, string password, string message)
        {
            Start();
            LogIn(username, password);
            // Exactly one toast, the refusal.
            Assert.Equal(new[] { message }, Toasts());
            Assert.True(Shown(Id.loginButton));
            Assert.False(Shown(Id.complexSpin));
        }

        [Fact]
        public void ComplexSearchFiltersAndSelects()
        {
            Start();
            LogIn();
            // Only Willow Court contains "ll", so the match ignores case.
            Host.Type(Id.complexSearchEdit, "LL");
            Assert.Equal(new[] { "Willow Court (10)" }, Rows(Id.searchList));
            Assert.Equal("Search Results - (1)", Text(Id.searchResultLabel));
            Host.Pick(Id.searchList, 0);
            Assert.Equal("Willow Court (10)", Selected(Id.complexSpin));
            Host.Type(Id.complexSearchEdit, "zz");
            Assert.False(Shown(Id.searchList) || Shown(Id.searchResultLabel));
        }
    }
}
