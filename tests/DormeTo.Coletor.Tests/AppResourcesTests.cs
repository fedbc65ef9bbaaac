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

            var keys = Directory.GetFiles(Path.Combine(dir.FullName, "002_DormeToColetor", "src"), "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith("AppResources.Designer.cs"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"AppResources\.(\w+)").Select(m => m.Groups[1].Value))
                .Where(k => k != "ResourceManager")
                .Distinct()
                .ToList();
            var type = typeof(Conversions).Assembly.GetType("DormeTo.Coletor.Resources.AppResources", true);

            Assert.NotEmpty(keys);
            Assert.DoesNotContain(keys, k => string.IsNullOrEmpty(type.GetField(k, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string));
        }
    }
}
