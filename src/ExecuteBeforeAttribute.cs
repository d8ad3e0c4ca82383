/*
 * Class attribute holding a target type and an orderDecrease of 10. It can be repeated and is
 * inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
public class ExecuteBeforeAttribute : Attribute
{
    public Type targetType;
    public int orderDecrease;

    public ExecuteBeforeAttribute(Type targetType)
    {
        this.targetType = targetType;
        this.orderDecrease = 10;
    }

}
