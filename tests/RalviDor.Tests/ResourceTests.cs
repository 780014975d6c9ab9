using System.Globalization;
using System.Linq;
using System.Reflection;
using Xunit;

namespace RalviDor.Tests
{
    public class ResourceTests
    {
        // Each strongly typed resource class finds its .resources under the name it asks for.
        [Fact]
        public void EveryResourceClassFindsItsResources()
        {
            System.Type[] types;
            try
            {
                // Any type from the main assembly would do here; Encryption is only used to reach
                // it.
                types = typeof(RalviDor.Encryption).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // e.Types holds null for each type that failed to load, which is why the filter
                // below checks for null.
                types = e.Types; // under Mono the WPF types do not load; the resource classes do
            }
            var classes = types
                .Where(t => t != null && (t.Namespace == "RalviDor.Localization" || t.FullName == "RalviDor.Subscribe2FENBETEC.Resources") && t.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static) != null
                    && t.GetProperty("Culture", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static) != null)
                .ToList();
            // The lower bound keeps a filter that matches nothing from passing the loop below
            // without checking anything.
            Assert.True(classes.Count > 30);
            foreach (var type in classes)
            {
                var manager = (System.Resources.ResourceManager)type.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // This fails if no .resources exists under the manifest name the class's
                // ResourceManager was built with.
                Assert.NotNull(manager.GetResourceSet(CultureInfo.InvariantCulture, true, true));
            }
        }

        [Fact]
        public void ValuesAreTheDesignerDefaultsElseTheKey()
        {
            Assert.Equal("Create Worklist", RalviDor.Localization.WorkListView.CreateWorklist);
            Assert.Equal("E-Mail: ", RalviDor.Subscribe2FENBETEC.Resources.ucSubscribe2DMU_InfoEMail);
            // A value missing from the resources comes back as its key name, not as null.
            Assert.Equal("ButtonOK", RalviDor.Localization.Common.ButtonOK);
        }
    }
}
