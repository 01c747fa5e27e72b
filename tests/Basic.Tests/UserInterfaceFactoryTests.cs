using System.Runtime.CompilerServices;
using JSON.GTA.BasicLibrary;
using Xunit;

namespace Basic.Tests
{
    public class UserInterfaceFactoryTests
    {
        public UserInterfaceFactoryTests()
        {
            // AppContext starts an AsyncOperation on the context that first uses it (the program's
            // UI thread); started inside a test method, xunit would wait for it to end.
            RuntimeHelpers.RunClassConstructor(typeof(JSON.GTA.AppContext).TypeHandle);
        }

        /// <summary>
        /// Code below the screens shows its messages through the implementation the factory loads by
        /// name from JSON.GTA.UserInterface.dll in the program folder.
        /// </summary>
        [Fact]
        public void MessagesComeFromTheUserInterfaceAssemblyInTheProgramFolder()
        {
            var message = UserInterfaceFactory.Message;

            Assert.Equal("JSON.GTA.UserInterface.Message", message.GetType().FullName);
            Assert.Same(message, UserInterfaceFactory.Message);
        }
    }
}
