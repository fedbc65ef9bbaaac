/*
 * Per-platform version notice: iOS and Android each carry a version string with a title and a
 * message.
 */
using System;
namespace DormeTo.Coletor.Model
{
    public class QuickVersion
    {
        public string Version { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }

    public class QuickVersions
    {
        public QuickVersion iOS { get; set; }
        public QuickVersion Android { get; set; }
    }
}
