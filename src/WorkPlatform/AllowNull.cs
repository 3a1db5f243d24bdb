/*
 * Whether a field of Label.xml may stay empty. 是 comes first, so a Label without the attribute
 * (or a control that was never given a Label) counts as optional; a required field says 否.
 */
namespace WorkPlatform
{
    /// <summary>
    /// 是否允许为空
    /// </summary>
    public enum AllowNull
    {
        是,
        否
    }
}
