/*
 * Checks Employee's four-digit PIN rules and the Serializer round trip. Errors are added to the
 * ref string rather than thrown.
 */
using Xunit;

namespace Ixnezo.Tests
{
    public class EmployeeTests
    {
        // The PIN is checked, changed only after a valid check, saved, loaded and removed.
        [Fact]
        public void PinIsCheckedChangedSavedLoadedAndRemoved()
        {
            string lError = "";
            // A four-digit PIN and a non-empty URL leave the error string empty.
            var lEmployee = new Employee(1234, "https://server.example/employee", ref lError);
            Assert.Equal("", lError);

            // Changing the PIN works only right after a successful check. The change right after
            // the check succeeds, but a second change without a new check fails.
            Assert.False(lEmployee.ChangePassword(4321, ref lError));
            Assert.True(lEmployee.ValidatePassword(1234, ref lError));
            Assert.True(lEmployee.ChangePassword(4321, ref lError));
            Assert.False(lEmployee.ChangePassword(5555, ref lError));

            // After a save and a load, the missing flag is false and both fields come back. After
            // Remove, loading returns null and sets the missing flag.
            var lSerializer = new Serializer();
            lSerializer.SerializeEmployee(lEmployee, ref lError);
            bool lMissing = true;
            var lLoaded = lSerializer.DeserializeEmployee(ref lMissing, ref lError);
            Assert.Equal("", lError);
            Assert.False(lMissing);
            Assert.Equal(4321, lLoaded.Password);
            Assert.Equal("https://server.example/employee", lLoaded.Url);

            lSerializer.Remove(ref lError);
            Assert.Null(lSerializer.DeserializeEmployee(ref lMissing, ref lError));
            Assert.True(lMissing);
        }

        [Fact]
        public void PinRulesRefuseWhatIsNotFourDigits()
        {
            string lError = "";
            // Both problems are reported, with their messages joined and no separator between
            // them.
            new Employee(12345, "", ref lError);
            Assert.Equal("Invalid passwordInvalid url", lError);

            lError = "";
            var lEmployee = new Employee(1234, "u", ref lError);
            // A PIN of the wrong length gives "Invalid password". A wrong four-digit PIN just
            // returns false and adds no message.
            Assert.False(lEmployee.ValidatePassword(12345, ref lError));
            Assert.Equal("Invalid password", lError);

            lError = "";
            Assert.False(lEmployee.ValidatePassword(4321, ref lError));
            Assert.Equal("", lError);
            Assert.True(lEmployee.ValidatePassword(1234, ref lError));
            // A five-digit new PIN is refused even right after a valid check, and the old PIN
            // stays.
            Assert.False(lEmployee.ChangePassword(99999, ref lError));
            Assert.Equal(1234, lEmployee.Password);
        }
    }
}
