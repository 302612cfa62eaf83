/// <summary>
/// Checks that a string's length lies within min..max inclusive, counting null as length 0.
/// </summary>
public static class ValidationHelper
{
    public static bool CheckLength(string s, int min, int max)
    {
        int len = 0;
        if (s == null){
            len = 0;
        }else{
            len = s.Length;
        }

        return (min <= len) && (len <= max);
    }
}
