/*
 * Checks the remote list of a complex and the Add, Edit and Delete flows against the in-memory
 * backend data. Each test reaches the remote list through the base class's OpenComplex or Start
 * and LogIn, then drives screens through Host. Remotes() reads the backend back, so each test can
 * assert both what the list shows and what was stored. Rows are shown as "number | serial | unit",
 * and remotes without a trigger show "None". Context menus are picked 1-based: Choose(1) is the
 * first item listed.
 */
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Xunit;
using Id = BlueLoader.Resource.Id;

namespace BlueLoader.Tests
{
    public class RemoteTests : AppTest
    {
        // a remote's number and serial in the backend, with the unit of its trigger
        string[] Remotes()
        {
            // Each string is description, serial and the comma-joined unit ids of the triggers
            // whose data equals the serial, all for organisation 11. A remote without a trigger
            // gets an empty tail, which gives "4 3000003 " with a trailing space. Output follows
            // the backend's element order, not the remote numbers.
            return backend.Data.Elements("remote").Where(r => (string)r.Attribute("organisation_id") == "11").Select(r =>
                (string)r.Attribute("description") + " " + (string)r.Attribute("serial_number") + " " +
                string.Join(",", backend.Data.Elements("trigger").Where(t => (string)t.Attribute("data") == (string)r.Attribute("serial_number")).Select(t => (string)t.Attribute("unit_id")))).ToArray();
        }

        [Fact]
        public void ContinueListsTheComplexRemotesWithTheirUnits()
        {
            OpenComplex();
            Assert.Equal("Acacia Gardens", Text(Id.complexText0));
            Assert.Equal(new[] { "1 | 1193000 | A1", "2 | 2000001 | A2", "4 | 3000003 | None" }, Rows(Id.remotesList));
            Assert.False(Shown(Id.complexSpin) || Shown(Id.complexContinue));
        }

        [Fact]
        public void ManyRemotesAreListedInNumberOrder()
        {
            // The remote numbered 19 is put first in the backend and 5 to 18 after it. So the list
            // only comes out ordered if the app sorts numerically, not by document order; string
            // sorting would also put 19 before 2.
            backend.Data.AddFirst(new XElement("remote", new XAttribute("id", 900), new XAttribute("organisation_id", 11), new XAttribute("description", 19), new XAttribute("serial_number", 900)));
            for (int number = 5; number <= 18; number++)
                backend.Data.Add(new XElement("remote", new XAttribute("id", 900 + number), new XAttribute("organisation_id", 11), new XAttribute("description", number), new XAttribute("serial_number", 900 + number)));
            OpenComplex();
            // The number is the text before the first space of "n | serial | unit".
            var numbers = Rows(Id.remotesList).Select(row => int.Parse(row.Split(' ')[0])).ToArray();
            Assert.Equal(numbers.OrderBy(number => number), numbers);
        }

        [Fact]
        public void AddRemoteSavesTheRemoteAndItsTrigger()
        {
            OpenComplex();
            Press(1193046);
            Assert.Equal("Add Remote", Title);
            // With existing numbers 1, 2 and 4, the number is prefilled with 5. In an empty
            // complex it is prefilled with 1.
            Assert.Equal("5", Text(Id.addRemoteRemoteNumberEdit));
            Assert.Equal(new[] { "A1", "A2", "B1" }, Rows(Id.addRemoteUnitNumberSpinner));
            Host.Type(Id.addRemoteRemoteNumberEdit, "3");
            Host.Pick(Id.addRemoteUnitNumberSpinner, 2);
            Host.Click(Id.addRemoteUpdateButton);
            Assert.Equal("BT Loader", Title);
            Assert.Equal("Remote 1193046 added successfully", Text(Id.results));
            Assert.Equal(new[] { "1 | 1193000 | A1", "2 | 2000001 | A2", "3 | 1193046 | B1", "4 | 3000003 | None" }, Rows(Id.remotesList));
            // The new remote is stored last in the backend even though it lists third. Spinner
            // position 2 is B1, which maps to unit id 102, as A1 and A2 map to 100 and 101.
            Assert.Equal(new[] { "1 1193000 100", "2 2000001 101", "4 3000003 ", "3 1193046 102" }, Remotes());
        }

        [Fact]
        public void AddRemoteRefusesAnEmptyOrDuplicateNumber()
        {
            OpenComplex();
            Press(1193046);
            // Both an empty number and the number 2, which is already taken, must be refused with
            // a toast, leaving the screen open and the backend at three remotes.
            Host.Type(Id.addRemoteRemoteNumberEdit, "");
            Host.Click(Id.addRemoteUpdateButton);
            Assert.Equal("Remote number required.", Toasts().Last());
            Host.Type(Id.addRemoteRemoteNumberEdit, "2");
            Host.Click(Id.addRemoteUpdateButton);
            Assert.Equal("Duplicate remote number not allowed.", Toasts().Last());
            Assert.Equal("Add Remote", Title);
            Assert.Equal(3, Remotes().Length);
        }

        [Fact]
        public void CancelAddsNothingAndTheNextRemoteOpensAddRemoteAgain()
        {
            OpenComplex();
            Press(1193046);
            // Cancel returns to the list without storing anything. The same serial must still
            // count as unknown and open Add Remote again.
            Host.Click(Id.addRemoteCancelButton);
            Assert.Equal("BT Loader", Title);
            Assert.Equal(3, Rows(Id.remotesList).Length);
            Assert.Equal(3, Remotes().Length);
            Press(1193046);
            Assert.Equal("Add Remote", Title);
        }

        [Fact]
        public void AComplexWithoutUnitsAddsTheRemoteAlone()
        {
            // Complex position 1 is organisation 12, which has no remotes or units. So the unit
            // controls are hidden and the remote is stored without a trigger.
            Start();
            LogIn();
            Host.Pick(Id.complexSpin, 1);
            Host.Click(Id.complexContinue);
            Assert.Empty(Rows(Id.remotesList));
            Press(1193046);
            Assert.Equal("1", Text(Id.addRemoteRemoteNumberEdit));
            Assert.False(Shown(Id.addRemoteUnitNumberSpinner) || Shown(Id.addRemoteUnitNoLabel));
            Host.Click(Id.addRemoteUpdateButton);
            Assert.Equal(new[] { "1 | 1193046 | None" }, Rows(Id.remotesList));
            Assert.Equal(new[] { "1193046" }, backend.Data.Elements("remote").Where(r => (string)r.Attribute("organisation_id") == "12").Select(r => (string)r.Attribute("serial_number")));
        }

        [Fact]
        public void UnitSearchFiltersAndSelectsTheUnit()
        {
            OpenComplex();
            Press(1193046);
            // The search matches regardless of case: "a" finds A1 and A2 and puts the match count
            // in the header. Picking a match selects it in the spinner. "c" matches nothing, which
            // hides the list and drops the count.
            Host.Type(Id.addRemoteUnitNumberSearchEdit, "a");
            Assert.Equal(new[] { "A1", "A2" }, Rows(Id.addRemoteUnitNumberSearchList));
            Assert.Equal("Unit Number Search - (2)", Text(Id.addRemoteSearchHeader));
            Host.Pick(Id.addRemoteUnitNumberSearchList, 1);
            Assert.Equal("A2", Selected(Id.addRemoteUnitNumberSpinner));
            Host.Type(Id.addRemoteUnitNumberSearchEdit, "c");
            Assert.False(Shown(Id.addRemoteUnitNumberSearchList));
            Assert.Equal("Unit Number Search", Text(Id.addRemoteSearchHeader));
        }

        [Fact]
        public void EditChangesTheNumberAndUnit()
        {
            OpenComplex();
            // Position 1 is the remote numbered 2, whose unit is A2.
            Assert.True(Host.Hold(Id.remotesList, 1));
            Assert.Equal(new[] { "Delete", "Edit", "Nothing" }, Read(() => Host.OpenMenu.Items.Select(i => i.Title).ToArray()));
            Host.Choose(2);
            Assert.Equal("Edit Remote", Title);
            Assert.Equal("2", Text(Id.addRemoteRemoteNumberEdit));
            Assert.Equal("A2", Selected(Id.addRemoteUnitNumberSpinner));
            Host.Type(Id.addRemoteRemoteNumberEdit, "9");
            Host.Pick(Id.addRemoteUnitNumberSpinner, 2);
            Host.Click(Id.addRemoteUpdateButton);
            Assert.Equal("Remote edited successfully", Text(Id.results));
            // The edited remote is now number 9 and lists last. In the backend it is also last,
            // with its trigger moved to B1, unit 102.
            Assert.Equal(new[] { "1 | 1193000 | A1", "4 | 3000003 | None", "9 | 2000001 | B1" }, Rows(Id.remotesList));
            Assert.Equal(new[] { "1 1193000 100", "4 3000003 ", "9 2000001 102" }, Remotes());
        }

        [Fact]
        public void AnEditThatTheBackendRefusesLosesNoRemote()
        {
            OpenComplex();
            Host.Hold(Id.remotesList, 1);
            Host.Choose(2);
            Host.Type(Id.addRemoteRemoteNumberEdit, "9");
            // deleted elsewhere meanwhile: the delete fails and nothing is added
            var remote = backend.Data.Elements("remote").Single(r => (string)r.Attribute("id") == "1001");
            remote.Remove();
            Host.Click(Id.addRemoteUpdateButton);
            Assert.Equal("Not found.", Toasts().Last());
            Assert.Equal(new[] { "1 1193000 100", "4 3000003 " }, Remotes());
            // the delete goes through, the create is refused: Update adds it anew
            backend.Data.Add(remote);
            // Removing organisation 11 is what makes the create step fail, so the screen stays on
            // Edit Remote.
            var complex = backend.Data.Elements("organisation").Single(o => (string)o.Attribute("id") == "11");
            complex.Remove();
            Host.Click(Id.addRemoteUpdateButton);
            Assert.Equal("Edit Remote", Title);
            backend.Data.Add(complex);
            // With the complex back, the same click succeeds. The unit was never changed, so the
            // trigger keeps unit 101.
            Assert.True(Host.Click(Id.addRemoteUpdateButton));
            Assert.Equal("Remote edited successfully", Text(Id.results));
            Assert.Equal(new[] { "1 1193000 100", "4 3000003 ", "9 2000001 101" }, Remotes());
        }

        [Fact]
        public void DeleteRemovesTheRemoteAndItsTrigger()
        {
            OpenComplex();
            // Position 0 is remote 1 and menu item 1 is Delete, which removes both the remote and
            // its trigger.
            Host.Hold(Id.remotesList, 0);
            Host.Choose(1);
            Assert.Equal("Remote 1193000 deleted successfully", Text(Id.results));
            Assert.Equal(new[] { "2 | 2000001 | A2", "4 | 3000003 | None" }, Rows(Id.remotesList));
            Assert.Equal(new[] { "2 2000001 101", "4 3000003 " }, Remotes());
            Assert.DoesNotContain(backend.Data.Elements("trigger"), t => (string)t.Attribute("data") == "1193000");
        }

        [Fact]
        public void BackAtTheRemoteListSelectsAnotherComplexOrExits()
        {
            OpenComplex();
            Host.Back();
            // Item 1 returns to complex selection and hides the remote list. Item 2 exits the app.
            Assert.Equal(new[] { "Select Complex", "Exit" }, Read(() => Host.OpenMenu.Items.Select(i => i.Title).ToArray()));
            Host.Choose(1);
            Assert.False(Shown(Id.remotesContainer));
            Host.Pick(Id.complexSpin, 2);
            Host.Click(Id.complexContinue);
            Assert.Equal("Willow Court", Text(Id.complexText0));
            Assert.Equal(new[] { "1 | 4000004 | W1" }, Rows(Id.remotesList));
            Host.Back();
            Host.Choose(2);
            Assert.True(Host.Exited);
            // Exiting from the remote list must also disconnect the loader.
            Assert.False(loader.Socket.IsConnected);
        }
    }
}
