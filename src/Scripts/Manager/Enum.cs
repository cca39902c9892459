/// 전투 진행 상태
public enum STATE
{
	Menu,
	Play,
	Pause,
	Result,
}

/// 전투 안의 단계
public enum BATTLE_STATE
{
	Intro,
	Help,
	Ready,
	Battle,
	Success,
	Fail,
}

/// 캐릭터 (CharacterInfo 표의 순서)
public enum CHARACTER_TYPE
{
	Novice,
	Knight,
	Wizard,
	Sorceress,
	Alchemist,
	Launcher,
}

/// 캐릭터 능력치
public struct CHARACTER_INFO
{
	public CHARACTER_TYPE Type;
	public int Hp;
	public int Atk;
	public int SkillGauge;
}

/// 영웅 애니메이션 (클립 이름)
public enum HERO_ANIMATION_TYPE
{
	idle,
	walk,
	attack,
	skill,
	party,
	clear,
	fail,
}

/// 난이도
public enum LEVEL_DIFFICULTY
{
	Normal,
	Hard,
}

/// 스테이지 정보: 값으로 넘겨지며, 표에서 빠진 값은 0이다
public struct STAGEINFO
{
	public int Theme;
	public int No;
	public float PlayTime;
	public float GenTime;
	public int EnemyScore;
	public int BasicPoolNo;
	public int SpecialPoolNo;
	public int BossPoolNo;
	public int[] WaveCount;
	public float[] WaveGenTime;
}

/// 상태 이상
public enum CC_TYPE
{
	None,
	Stun,
	Fusrodah,
	Freeze,
	Poison,
}

/// 공격 종류
public enum ATTACK_TYPE
{
	Normal,
	Skill,
	Bomb,
}

/// 적 종류 (프리팹 이름)
public enum ENEMY_TYPE
{
	Footman,
	Ninja,
	Changer,
	Rotator,
	RotateDivision,
	RotateDivideChanger,
	Stealth,
	Scaler,
	Ink,
	Mine,
	Rocket,
	Parachute,
	Engineer,
}

/// 적 상태
public enum ENEMY_STATE
{
	Launch,
	Fly,
	Drop,
	Forward,
	SetupIdle,
	SetLadder,
	Climb,
	Stand,
	Stun,
	Fall,
	FallOff,
	Backward,
	Die,
}

/// 사다리 상태
public enum LADDER_STATE
{
	None,
	Setup,
	Complete,
	FallDown,
}

/// 떨어지는 아이템 (ItemSpawn이 1, 2로 변환)
public enum DROP_ITEM
{
	None,
	Stack,
	Bomb,
}

/// 아이템 정보
public struct ITEM_INFO
{
	public DROP_ITEM Type;
	public int Value;
}

/// 도전 모드 기록
public struct CHALLENGE_DATA
{
	public int Play;
	public int Kill;
	public int BestScore;
	public float BestTime;
}

/// 카메라 흔들기 세기
public enum CAMERA_WIGGLE_PRESET
{
	None,
	Soft,
	Skill,
	Bomb,
}

/// 배경 음악
public enum AUDIO_MUSIC
{
	Main,
	Battle,
	Ready,
}

/// 효과음
public enum AUDIO_EFFECT
{
	None,
	Click,
	Back,
	SpellLink,
	SpellAtack,
	SpellFail,
	ItemStack,
	ItemBomb,
	HeartBreak,
	EnemyTouch,
	Incomming,
	SkillNovice,
	SkillKnight,
	SkillWizard,
	SkillSorceress,
	SkillAlchemist,
	SkillLauncher,
}

/// 이펙트 이동, 회전 재생 방식
public enum EFFECT_PLAY_TYPE
{
	None,
	Play,
}

/// 이펙트 크기, 색, 투명도 재생 방식
public enum EFFECT_PINGPONG_TYPE
{
	None,
	Play,
	PingPong,
}

/// 이펙트가 바라보는 대상
public enum EFFECT_LOOKAT_TYPE
{
	None,
	Camera,
}

/// 이미터 재생 방식
public enum EMITTER_PLAY_TYPE
{
	None,
	Once,
	Infinity,
}

/// 이미터가 끝났을 때 지울 대상
public enum EMITTER_DESTROY_TYPE
{
	None,
	Emitter,
	Object,
}
