/// <summary>
/// Serializable lane that pairs a ladder with its newest enemy, which is where Ladder.SetFallDown
/// starts walking the FrontEnemy chain. Reset clears the enemy and resets the ladder.
/// </summary>
[System.Serializable]
public class Line
{
    public UnityEngine.Vector3[]   _Departures;
    public UnityEngine.Vector3[]   _Destinations;
    
    public Ladder   _Ladder;
    public Enemy    _LatestEnemy;

    public void Reset()
    {
        _LatestEnemy = null;
        _Ladder.Reset();
    }
}
