/// <summary>
/// Rescales a 0–1 fill into the range from 1 - actualMaxValue up to 1; for example, 0.5 with 0.868
/// gives 0.5 * 0.868 + 0.132 = 0.566.
/// </summary>
public static class FillAmountUtil
{
    public static float OffsetFillAmount(float normalizedFillAmount, float actualMaxValue)
    {
        float diff = 1 - actualMaxValue;
        return normalizedFillAmount * (1 - diff) + diff;
    }
}
