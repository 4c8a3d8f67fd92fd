namespace MELRILIX.Print.Common.TPLPrint
{
    /// <summary>Creates the processor that TPLParallelPrint sends its items to.</summary>
    public interface IParallelProcessorFactory<T>
    {
        IParallelProcessor<T> Get();
    }
}
