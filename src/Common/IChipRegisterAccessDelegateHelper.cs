using RalsaTia.Data;

namespace RalsaTia.Common
{
    /// <summary>
    /// Grid-filling delegates stay generic over the grid type, so chip code never depends on a
    /// particular UI control.
    /// </summary>
    public delegate void SetDataGridColumnHeaderDelegate<in T>(T dataGrid, int column, object header) where T : class;

    public delegate void SetDataGridColumnReadonlyDelegate<in T>(T dataGrid, int column, bool isFreeze) where T : class;

    public delegate void SetDataGridValueDelegate<in T>(T dataGrid, int column, int row, object value) where T : class;

    /// <summary>
    /// Returns whether the gamma curve was applied.
    /// </summary>
    public delegate bool SetGammaDelegate(Gamma gamma);

    public delegate void SourceParamsHandler<in T>(T source, object[] withParams);

    /// <summary>
    /// Builds a shell object from loosely typed arguments.
    /// </summary>
    public delegate object ShellMethodConstructDelegate(params object[] args);
}
