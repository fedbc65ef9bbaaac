using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DormeTo.Coletor.Helpers;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    public class AppResourcesTests
    {
        [Fact]
        public void EveryKeyTheCodeNamesHasAText()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "DormeTo.Coletor.sln")))
                dir = dir.Parent;

            var files = Directory.GetFiles(Path.Combine(dir.FullName, "002_DormeToColetor", "src"), "*.*", SearchOption.AllDirectories)
                .Where(f => (f.EndsWith(".cs") || f.EndsWith(".xaml")) && !f.EndsWith("AppResources.Designer.cs"))
                .Select(File.ReadAllText)
                .ToList();
            var keys = files
                .SelectMany(text => Regex.Matches(text, @"AppResources\.(\w+)").Select(m => m.Groups[1].Value))
                .Where(k => k != "ResourceManager")
                .Distinct()
                .ToList();
            // Bindings such as {Binding Resources[LblDate]} read the texts by key.
            var boundKeys = files
                .SelectMany(text => Regex.Matches(text, @"Resources\[(\w+)\]").Select(m => m.Groups[1].Value))
                .Where(k => k != "key")
                .Distinct()
                .ToList();
            var type = typeof(Conversions).Assembly.GetType("DormeTo.Coletor.Resources.AppResources", true);
            var manager = (System.Resources.ResourceManager)type.GetProperty("ResourceManager", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null);

            Assert.NotEmpty(keys);
            Assert.DoesNotContain(keys, k => string.IsNullOrEmpty(type.GetField(k, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string));
            Assert.DoesNotContain(boundKeys, k => string.IsNullOrEmpty(manager.GetString(k)));
        }
    }
}
