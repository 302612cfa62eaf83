#region Using Directives

using System;

#endregion

/// <summary>
/// Defines an operation.
/// </summary>
public abstract class Operation
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Operation"/> class.
    /// </summary>
    protected Operation()
    {
    }

    /// <summary>
    /// Executes the operation.
    /// </summary>
    /// <param name="opr">The operator providing the operation.</param>
    public virtual void Execute(Operator opr)
    {
        // The implementation of the execute method is optional.
        throw new OperationExecuteNotImplementedException();
    }
}

/// <summary>
/// Exception thrown when an operation does not implement its execute method.
/// </summary>
public class OperationExecuteNotImplementedException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="OperationExecuteNotImplementedException"/> class.
    /// </summary>
    public OperationExecuteNotImplementedException()
    {
    }
}

/// <summary>
/// Defines an <see cref="EventArgs"/> class to be used when any operations
/// are being executed or have finished execution.
/// </summary>
public class OperationsExecutionEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="OperationsExecutionEventArgs" /> class.
    /// </summary>
    /// <param name="operations">The operations.</param>
    public OperationsExecutionEventArgs(params Operation[] operations)
    {
        // The array is kept by reference, not copied, so it is the same array the operator loops
        // over. A handler of OperationsExecuting that replaces an element changes what runs.
        // Called with no arguments, Operations is an empty array; passed null, it is null.
        Operations = operations;
    }

    /// <summary>
    /// Gets the operations producing these event arguments.
    /// </summary>
    /// <value>
    ///   The operations.
    /// </value>
    public Operation[] Operations { get; private set; }
}
