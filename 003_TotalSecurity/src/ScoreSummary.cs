/// <summary>
/// Keeps three double-precision scores in separate fields, each read through a parameterless method
/// and replaced through a same-named overload; nothing is computed or validated.
/// </summary>
public sealed class ScoreSummary
{
    private double firstScore;

    private double secondScore;

    private double thirdScore;

    public double FirstScore()
    {
        return this.firstScore;
    }

    public void FirstScore(double value)
    {
        this.firstScore = value;
    }

    public double SecondScore()
    {
        return this.secondScore;
    }

    public void SecondScore(double value)
    {
        this.secondScore = value;
    }

    public double ThirdScore()
    {
        return this.thirdScore;
    }

    public void ThirdScore(double value)
    {
        this.thirdScore = value;
    }
}
