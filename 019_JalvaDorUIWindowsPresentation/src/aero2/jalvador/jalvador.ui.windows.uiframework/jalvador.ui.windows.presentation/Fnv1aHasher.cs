/// <summary>
/// Hashes a string by XOR-ing each UTF-16 char into a uint, then multiplying by 16777619 with
/// wraparound; null yields 0.
/// </summary>
internal sealed class Fnv1aHasher
{
  internal static uint ComputeHash(string value)
  {
    uint hash;
    if (value != null)
    {
      hash = 2166136261U;
      int index = 0;
      while (index < value.Length)
      {
        hash = (value[index] ^ hash) * 16777619U;
        checked { ++index; }
      }
    }
    else
      hash = 0U;
    return hash;
  }
}
