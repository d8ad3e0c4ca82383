/*
 * Class attribute carrying one explicit order number. It can be repeated and is inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
public class ExecutionOrderAttribute : Attribute
{
    public int order;

    public ExecutionOrderAttribute( int order)
    {
        this.order = order;
    }
}
