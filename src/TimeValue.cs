/// <summary>
/// Pairs an integer time bonus with its probability; Clone returns a new instance holding the same
/// two values.
/// </summary>
public class TimeValue : System.ICloneable
{
    public TimeValue(int addTime, float probability)
    {
        AddTime = addTime;
        Probability = probability;
    }
    public int AddTime { get; set; }
    public float Probability { get; set; }
    public object Clone()
    {
        return new TimeValue(this.AddTime, this.Probability);
    }
}
