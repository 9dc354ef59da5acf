/*
 * Checks that a PropertyBag writes its values to a file in its folder and that a second bag on the
 * same folder reads them back with their types. The reloaded bag declares the same items, types
 * and defaults before loading.
 */
using System;
using System.IO;
using AppFrameWork;
using Xunit;

namespace Tests.AppFrameWork
{
    public class PropertyBagTests
    {
        [Fact]
        public void PropertyBagSavesAndReloadsTypedValues()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root);
            var bag = new PropertyBag(root);
            bag.AddProperty(new Property(PropertyItem.DEBUG_LOG_READ_COMMAND, typeof(bool), false, false));
            bag.AddProperty(new Property(PropertyItem.WRITE_TIME_DELAY, typeof(int), 5, 5));
            bag.UpdateProperty(PropertyItem.DEBUG_LOG_READ_COMMAND, true);
            bag.UpdateProperty(PropertyItem.WRITE_TIME_DELAY, 12);
            Assert.True(bag.SavePropertyFile());

            var reloaded = new PropertyBag(root);
            reloaded.AddProperty(new Property(PropertyItem.DEBUG_LOG_READ_COMMAND, typeof(bool), false, false));
            reloaded.AddProperty(new Property(PropertyItem.WRITE_TIME_DELAY, typeof(int), 5, 5));
            // Loading comes after the AddProperty calls, so the saved values true and 12 replace
            // the defaults false and 5.
            reloaded._LoadProperyFile();

            bool readCommand = reloaded.GetPropertyValue(PropertyItem.DEBUG_LOG_READ_COMMAND);
            int writeDelay = reloaded.GetPropertyValue(PropertyItem.WRITE_TIME_DELAY);
            Assert.True(readCommand);
            Assert.Equal(12, writeDelay);
            // GetValue takes the item's name as a string and returns the stored text, here "12",
            // not the typed int.
            Assert.Equal("12", reloaded.GetValue(PropertyItem.WRITE_TIME_DELAY.ToString()));
        }
    }
}
