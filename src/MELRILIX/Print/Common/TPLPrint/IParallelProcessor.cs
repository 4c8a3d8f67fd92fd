namespace MELRILIX.Print.Common.TPLPrint
{
    /// <summary>
    /// A processor that TPLParallelPrint hands its items to, one at a time in the order they were
    /// added, then tells that no more items follow.
    /// </summary>
    public interface IParallelProcessor<T>
    {
        /// <summary>Processes one item; <paramref name="currentStatementName"/> names the statement in progress, if any.</summary>
        void Process(T item, string currentStatementName);

        /// <summary>Prints the item's pages.</summary>
        void Print(T item);

        /// <summary>Called once after the last item: the processor finishes its work.</summary>
        void NotifyExitThreadEvent();
    }
}
