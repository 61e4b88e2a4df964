using System.Collections.Generic;
using Xunit;

namespace DorreTor.Tests
{
    public class PartsTests
    {
        [Fact]
        public void Settings_keep_values_across_reads_and_forget_removed_keys()
        {
            Phone.Reset();
            prirelor.Settings.AddOrUpdateValue("n", 42);
            prirelor.Settings.AddOrUpdateValue("list", new List<string> { "a", "b" });
            Assert.Equal(42, prirelor.Settings.GetValueOrDefault("n", 0));
            Assert.Equal(new[] { "a", "b" }, prirelor.Settings.GetValueOrDefault<List<string>>("list", null));
            prirelor.Settings.RemoveKey("n");
            Assert.Equal(7, prirelor.Settings.GetValueOrDefault("n", 7));
        }
    }
}
