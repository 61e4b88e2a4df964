/*
 * Pairs a text label with a memory usage value; only code in the same assembly can create one, and
 * neither value can be changed from outside the class afterwards.
 */
namespace MemoryDiagnostics
{
    public class MemoryCheckpoint
    {
        internal MemoryCheckpoint(string text, long memoryUsage)
        {
            Text = text;
            MemoryUsage = memoryUsage;
        }

        public string Text { get; private set; }
        public long MemoryUsage { get; private set; }
    }
}
