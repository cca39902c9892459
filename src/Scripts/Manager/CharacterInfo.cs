/*
 * Fixed stat table for the six playable characters, looked up by enum value.
 */
using UnityEngine;

public class CharacterInfo
{
	/// <summary>
	/// Entries must follow the CHARACTER_TYPE integer order, because GetChar indexes by it; the
	/// first entry leaves Type at its default value.
	/// </summary>
	private static CHARACTER_INFO[] _charInfo = new CHARACTER_INFO[6] {
		new CHARACTER_INFO { Hp = 2, Atk = 10, SkillGauge = 50 },
		new CHARACTER_INFO { Type = CHARACTER_TYPE.Knight, Hp = 5, Atk = 20, SkillGauge = 45 },
		new CHARACTER_INFO { Type = CHARACTER_TYPE.Wizard, Hp = 3, Atk = 15, SkillGauge = 40 },
		new CHARACTER_INFO { Type = CHARACTER_TYPE.Sorceress, Hp = 3, Atk = 20, SkillGauge = 40 },
		new CHARACTER_INFO { Type = CHARACTER_TYPE.Alchemist, Hp = 3, Atk = 15, SkillGauge = 45 },
		new CHARACTER_INFO { Type = CHARACTER_TYPE.Launcher, Hp = 4, Atk = 20, SkillGauge = 45 },
	};
	
	public static CHARACTER_INFO GetChar(CHARACTER_TYPE type)
	{
		return _charInfo[(int)type];
	}
}
