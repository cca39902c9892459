/// <summary>
/// Compile-time per-character tuning constants for passive and active skills, read by the skill
/// code. Being const, their values are copied into callers at compile time.
/// </summary>
public class SkillInfo
{
    // Set a skill for each Character
    public const float NOVICE_ACTIVE                  = 0.5f;
    public const float KNIGHT_PASSIVE_DURATION        = 2f;
    public const float KNIGHT_ACTIVE_DURATION         = 7.5f;
    public const int   WIZARD_PASSIVE                 = 2;
    public const float WIZARD_ACTIVE                  = 0.5f;
    public const float SORCERESS_PASSIVE              = 0.6f;
    public const float SORCERESS_PASSIVE_DURATION     = 3f;
    public const float SORCERESS_ACTIVE               = 0.7f;
    public const float SORCERESS_ACTIVE_DURATION      = 11.5f;
    public const float ALCHEMIST_ACTIVE               = 0.1f;
    public const float ALCHEMIST_ACTIVE_DURATION      = 5f;
    public const int   LAUNCHER_ACTIVE                = 2;
}
