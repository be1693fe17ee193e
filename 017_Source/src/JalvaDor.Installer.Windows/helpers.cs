/*
 * Lazily yields seven integers: five fixed constants, plus two constants XORed with the seed.
 */
using System.Collections.Generic;

internal static class HashSequence
{
    public static IEnumerable<int> Generate(int seed)
    {
        yield return 2084119014;
        // A seed of 0 returns this constant unchanged, since x ^ 0 equals x.
        yield return seed ^ -740083318;
        yield return 1223779792;
        yield return -50223999;
        yield return -1740580549;
        yield return seed ^ 227607929;
        yield return 591683842;
    }
}
