/*
 * Approximates 1/sqrt(x) for float and double. It reinterprets the bits as an integer, subtracts
 * half of it from a constant, and refines the result with one Newton step.
 */
using System;

internal static class FastMath
{
  public static float FastInverseSqrt(float number)
  {
    float num1 = 0.5f * number;
    int num2 = BitConverter.ToInt32(BitConverter.GetBytes(number), 0);
    int integer = 1597463174 - (num2 >> 1);
    float single = BitConverter.ToSingle(BitConverter.GetBytes(integer), 0);
    float num3 = single * (1.5f - num1 * single * single);
    return num3;
  }

  public static double FastInverseSqrt(double number)
  {
    double num1 = 0.5 * number;
    long num2 = BitConverter.DoubleToInt64Bits(number);
    long integer = 6910469410427058089L - (num2 >> 1);
    double double1 = BitConverter.Int64BitsToDouble(integer);
    double num3 = double1 * (1.5 - num1 * double1 * double1);
    return num3;
  }
}
