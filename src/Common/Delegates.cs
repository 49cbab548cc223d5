/*
 * Declares delegate signatures shared across the program, mainly accessors for a data grid, gamma
 * readers and writers, event handlers, and callbacks that take a parameter array. Each grid
 * delegate is generic over a reference type T marked contravariant, so a delegate written for a
 * base grid type can be used where a derived grid type is expected.
 */
using RalsaTia.Data;

namespace RalsaTia.Common {
    public delegate void BetweenObjectsAction(object obj1, object obj2);
    public delegate void BuffersDelegate(string[] buffers);
    public delegate void CustomEventHandler(object sender, object eventArgs);
    public delegate void DataGridColumnWidthDelegate<in T>(T dataGrid, int column, int width) where T : class;
    public delegate void DataGridDataChangedEventHandler(object sender, DataGridDataChangedEventArgs eventArgs);
    public delegate object GetDataGridColumnHeaderDelegate<in T>(T dataGrid, int column) where T : class;
    public delegate bool GetDataGridColumnReadonlyDelegate<in T>(T dataGrid, int column) where T : class;
    public delegate object GetDataGridValueDelegate<in T>(T dataGrid, int column, int row) where T : class;
    /// <summary>
    /// Reports success through the bool return value and passes the read Gamma back through the out
    /// parameter.
    /// </summary>
    public delegate bool GetGammaDelegate(out Gamma gamma, params decimal[] parameters);
    public delegate void NotifyEventHandler(object sender, string message);
    public delegate void ParamsDelegate(object source, params object[] withParams);
    public delegate void ParamsDelegate<in T>(T source, params object[] withParams);
    public delegate object ParamsFunc(object source, params object[] withParams);
    public delegate object ParamsFunc<in T>(T source, params object[] withParams);
    /// <summary>
    /// Has the same shape as IProtocolCommand.Execute, returning an IResultData for a source object
    /// and its arguments.
    /// </summary>
    public delegate IResultData RequestDelegate(object source, params object[] withParams);
    /// <summary>
    /// autoWidthMode takes the combinable values of EDataGridColumnAutoWidthMode, such as AllCells,
    /// which equals 6.
    /// </summary>
    public delegate void SetDataGridAutoColumnWidthDelegate<in T>(T dataGrid, int column, EDataGridColumnAutoWidthMode autoWidthMode) where T : class;

    public delegate void SetDataGridColumnHeaderDelegate<in T>(T dataGrid, int column, object header) where T : class;

    public delegate void SetDataGridColumnReadonlyDelegate<in T>(T dataGrid, int column, bool isReadonly) where T : class;

    public delegate void SetDataGridValueDelegate<in T>(T dataGrid, int column, int row, object value) where T : class;

    public delegate bool SetGammaDelegate(Gamma gamma);

    /// <summary>
    /// withParams is a plain array rather than params, so callers have to build the object[]
    /// themselves.
    /// </summary>
    public delegate void SourceParamsHandler<in T>(T source, object[] withParams);

    public delegate object ShellMethodConstructDelegate(params object[] args);
}
