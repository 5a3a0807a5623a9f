/// <summary>
/// Enums naming input axes, analog stick groups and joystick kinds, each with a none value.
/// </summary>
public enum AxisTypes { Horizontal, Vertical, DPadH, DPadV, none };
public enum AnalogTypes { Left, Right, DPad, LTRT, none };
public enum JoystickType { ps3, ps2, xbox,ouya ,usb,none };
