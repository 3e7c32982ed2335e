/*
 * Three usage kinds for a local variable, each with a Description attribute matching its name.
 */
using System.ComponentModel;

public enum LocalVariableUsageType
{
    [Description("Declare")] Declare,
    [Description("Write")] Write,
    [Description("Read")] Read
}
