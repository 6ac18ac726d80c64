/*
 * Two alarm kinds with Description labels; Alarm, as value zero, is the default.
 */
using System.ComponentModel;

namespace DravaZa.Controllers.Histories.Alarm;

public enum AlarmType
{
    [Description("Alarm")]
    Alarm,
    [Description("Info")]
    Info
}
