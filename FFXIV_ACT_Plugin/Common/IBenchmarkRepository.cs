using System;

namespace FFXIV_ACT_Plugin.Common
{
    /// <summary>
    /// Runs a piece of work under a name, so its cost can be measured.
    /// </summary>
    public interface IBenchmarkRepository
    {
        void Measure(string name, Action body);
    }

    public class BenchmarkRepository : IBenchmarkRepository
    {
        public void Measure(string name, Action body) => body();
    }
}
