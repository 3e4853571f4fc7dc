using dorriVan;
using Xunit;

namespace Wp7Manager.Tests
{
    public class DelegateCommandTests
    {
        [Fact]
        public void ExecutesAndRaisesCanExecuteChangedOnlyOnChange()
        {
            object executed = null;
            bool allowed = true;
            var command = new DelegateCommand(p => executed = p, p => allowed);
            int changes = 0;
            command.CanExecuteChanged += (sender, e) => changes++;

            command.Execute("go");
            Assert.Equal("go", executed);

            Assert.True(command.CanExecute(null));
            Assert.True(command.CanExecute(null));
            Assert.Equal(1, changes);
            allowed = false;
            Assert.False(command.CanExecute(null));
            Assert.Equal(2, changes);
        }
    }
}
