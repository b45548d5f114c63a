namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol;

/// <summary>
/// Value types of the Jalmenex protocol; the trailing comments give the numeric value of some
/// members.
/// </summary>
public enum JalmenexType
{
    Float, //0
    STORED_DOT,
    DEC_dot,
    DEC_dot_SGND,
    Bool,
    Enum,
    U,
    I,
    CLK_frm_DateTime, //8
    CLK_frm_Time, //9
    ASCII //10
}
