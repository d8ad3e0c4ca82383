/*
 * Class attribute holding a target type and an orderIncrease of 10. It can be applied several
 * times and is inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
public class ExecuteAfterAttribute : Attribute
{
    public Type targetType;
    public int orderIncrease;

    public ExecuteAfterAttribute(Type targetType)
    {
        this.targetType = targetType;
        this.orderIncrease = 10;
    }
    
}
