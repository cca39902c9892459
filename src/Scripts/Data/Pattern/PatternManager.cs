/// <summary>
/// Precomputes random stroke paths on a 3×3 grid of cells numbered 0 to 8. For each of 8 levels, it
/// stores 100 paths of length level + 2 (2 to 9 cells), where each step moves to an unvisited
/// neighbour, diagonals included. Init must run before Get, which returns a random stored path for
/// a level. Cells are stored 1-based, from 1 to 9.
/// </summary>
public class PatternManager
{
	// const
	private const int  ROW_SIZE      = 3;
	private const int  COLUMN_SIZE   = 3;
	private const int  SPELL_SIZE    = 9;
	private const int  SPELL_COUNT   = 100;
	
	// variable
	private static int[]    _spell   = new int[SPELL_SIZE];
	private static bool[]   _used    = new bool[SPELL_SIZE];
	
	private static int[]    _candidates = new int[SPELL_SIZE];
	
	private static bool   _isInit = false;
	private static byte[][][] _pattern = null;
	
	// Function
	public static void Init()
	{
		if(_isInit)
		{
			return;
		}
		
		_isInit = true;
		
		int maxPattern = 8;
		int defaultPattern = 2;
		
		_pattern = new byte[maxPattern][][];
		for(int i = 0; i < _pattern.Length; i++)
		{
			// Level 0 gives 2-cell paths and level 7 gives full 9-cell paths.
			int spellLength = defaultPattern + i;
			_pattern[i] = new byte[SPELL_COUNT][];
			for(int j = 0; j < _pattern[i].Length; j++)
			{
				_pattern[i][j] = Shuffle(spellLength);
			}
		}
	}
	
	private static void ShuffleReset()
	{
		for(int i = 0; i < SPELL_SIZE; i++)
		{
			_spell[i] = -1;
			_used[i] = false;
		}
		
		// Starts from a random cell and marks it as visited.
		_spell[0] = UnityEngine.Random.Range(0, SPELL_SIZE);
		_used[_spell[0]] = true;
	}
	
	private static byte[] Shuffle(int spellLength)
	{
		ShuffleReset();

		for(int i = 0; i < spellLength - 1; )
		{
			int candidateIndex = GetUnused(_spell[i]);
			// On a dead end, the whole path restarts from a new random cell. Retrying this way
			// eventually finds even 9-cell paths.
			if(candidateIndex == -1)
			{
				ShuffleReset();
				i = 0;
				continue;
			}
			
			_used[candidateIndex] = true;
			_spell[++i] = candidateIndex;
		}

		byte[] spell = new byte[spellLength];
		for(int i = 0; i < spellLength; i++)
		{
			// Stored 1-based, so callers subtract 1 to get the grid cell.
			spell[i] = (byte)(_spell[i] + 1);
		}
		
		return spell;
	}
	
	private static int GetUnused(int currentIndex)
	{
		int index = -1;
		for(index = 0; index < SPELL_SIZE; index++)
		{
			_candidates[index] = -1;
		}
		
		// Splits the cell index into row and column, so cell 5 is row 1, column 2.
		int currentRow = currentIndex / ROW_SIZE;
		int currentCol = currentIndex - (currentRow * ROW_SIZE); 
		
		int candidate = -1;
		index = 0;
		for(int i = -1; i < 2; i++)
		{
			if(currentRow + i < 0 || currentRow + i > ROW_SIZE - 1)
			{
				continue;
			}
			
			for(int j = -1; j < 2; j++)
			{
				if(currentCol + j < 0 || currentCol + j > COLUMN_SIZE - 1)
				{
					continue;
				}
				
				// Neighbour index: the centre cell 4 yields all 8 others, while corner 0 yields
				// only 1, 3 and 4.
				candidate = currentIndex + j + (i * ROW_SIZE);
				if(candidate == currentIndex || _used[candidate])
				{
					continue;
				}
				
				_candidates[index] = candidate;
				index++;
			}
		}
		
		if(index == 0)
		{
			return -1;
		}
		
		candidate = _candidates[UnityEngine.Random.Range(0, index)];		
		return candidate;
	}
	
	public static byte[] Get(int patternLev)
	{
		// Only the upper bound is checked; a level that is too high falls back to level 0.
		if(patternLev >= _pattern.Length)
		{
			patternLev = 0;
		}
		
		int index = UnityEngine.Random.Range(0, _pattern[patternLev].Length);
		return _pattern[patternLev][index];
	}
}
