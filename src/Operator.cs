#region Using Directives

using System;
using UnityEngine;

#endregion

/// <summary>
/// Executor of operations.
/// </summary>
public class Operator : MonoBehaviour
{
    #region Operations

    /// <summary>
    /// Occurs when the operator is starting to execute a set of operations.
    /// </summary>
    public event EventHandler<OperationsExecutionEventArgs> OperationsExecuting;

    /// <summary>
    /// Occurs when the operator has finished the execution of a set of operations.
    /// </summary>
    public event EventHandler<OperationsExecutionEventArgs> OperationsExecuted;

    /// <summary>
    /// Occurs when the operator ignores a set of operations.
    /// </summary>
    public event EventHandler<OperationsExecutionEventArgs> OperationsIgnored;

    #endregion

    #region Fields

    bool _ignoreOperations;
    /// <summary>
    /// Depth of nested ExecuteOperations calls. It is raised on entry and lowered in the finally
    /// block, so it returns to its earlier value on every exit, including the early return and
    /// exceptions.
    /// </summary>
    int _executionLevel;
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether to ignore operations.
    /// </summary>
    /// <value>
    /// <c>true</c> if operations should be ignored; otherwise, <c>false</c>.
    /// </value>
    public bool IgnoreOperations
    {
        get { return _ignoreOperations; }

        set { _ignoreOperations = value; }
    }

    #endregion

    /// <summary>
    /// Executes a set of operations.
    /// </summary>
    /// <param name="operations">The operations to execute.</param>
    public void ExecuteOperations(params Operation[] operations)
    {
        try
        {
            _executionLevel++;

            var e = new OperationsExecutionEventArgs(operations);

            // The flag is checked once per batch, so changing it during a batch only affects
            // nested or later calls.
            if (IgnoreOperations)
            {
                // If the operator is configured to ignore operations,
                //  we simply raise the OperationsIgnored event.
                //  No operations will be executed.
                OnOperationsIgnored(e);
                // An ignored batch raises neither OperationsExecuting nor OperationsExecuted.
                return;
            }

            // Allow connected event handlers to fully process this set
            // of operations before execution.
            OnOperationsExecuting(e);

            // An empty batch still raises both OperationsExecuting and OperationsExecuted.
            foreach (var operation in operations)
            {
                // Let the operator handle the operation first.
                bool handled = ExecuteOperation(operation);

                // An operation claimed by the operator never has its own Execute called.
                if (!handled)
                {
                    // Fall back to the operation's own execution,
                    // if it implements one.
                    try
                    {
                        operation.Execute(this);
                        // Any other exception from Execute stops the rest of the batch, and
                        // OperationsExecuted is not raised.
                        continue;
                    }
                    catch (OperationExecuteNotImplementedException) { }

                    Debug.LogWarning(string.Format("Operation `{0}' not handled by the operator.", operation.GetType()), this);
                }
            }

            // Allow connected event handlers to do final operations
            // after all operations have been executed.
            OnOperationsExecuted(e);
        }
        finally
        {
            _executionLevel--;
        }
    }

    /// <summary>
    /// Executes a given operation.
    /// </summary>
    /// <param name="operation">The operation to execute.</param>
    /// <returns><c>true</c> if the operator could execute the operation; otherwise, <c>false</c>.</returns>
    protected virtual bool ExecuteOperation(Operation operation)
    {
        // The base operator claims nothing, so each operation falls back to its own Execute.
        return false;
    }

    /// <summary>
    /// Performs the <c>OperationsExecuting</c> event.
    /// </summary>
    protected virtual void OnOperationsExecuting(OperationsExecutionEventArgs e)
    {
        // Copying to a local means a handler removed between the check and the call cannot cause a
        // null invocation.
        EventHandler<OperationsExecutionEventArgs> evt = OperationsExecuting;

        if (evt != null)
            evt(this, e);
    }

    /// <summary>
    /// Performs the <c>OperationsExecuted</c> event.
    /// </summary>
    protected virtual void OnOperationsExecuted(OperationsExecutionEventArgs e)
    {
        EventHandler<OperationsExecutionEventArgs> evt = OperationsExecuted;

        if (evt != null)
            evt(this, e);
    }

    /// <summary>
    /// Performs the <c>OperationsIgnored</c> event.
    /// </summary>
    protected virtual void OnOperationsIgnored(OperationsExecutionEventArgs e)
    {
        EventHandler<OperationsExecutionEventArgs> evt = OperationsIgnored;

        if (evt != null)
            evt(this, e);
    }
}
