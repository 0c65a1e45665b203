namespace ALVITIA.Framework
{
    /// <summary>
    /// EAN-13 article numbers: 13 digits whose last digit is the check digit (digits weighted
    /// 1, 3, 1, 3, ... from the left; the total including the check digit is a multiple of 10).
    /// </summary>
    public static class EAN_13
    {
        public static bool IsValid(string code)
        {
            if (code == null || code.Length != 13)
            {
                return false;
            }
            var sum = 0;
            for (var i = 0; i < 13; i++)
            {
                var c = code[i];
                if (c < '0' || c > '9')
                {
                    return false;
                }
                sum += (c - '0') * ((i % 2 == 0) ? 1 : 3);
            }
            return sum % 10 == 0;
        }
    }
}
