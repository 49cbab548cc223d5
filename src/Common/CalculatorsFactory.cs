/*
 * Maps names to calculators through a static table whose single entry, "GrayScale", counts the
 * binary digits a value needs.
 */
using RalsaTia.Common;
using System;
using System.Collections.Generic;

namespace RalsaTia.Common
{
    public class CalculatorsFactory : SingletonInternal<CalculatorsFactory>
    {
        private static readonly Dictionary<string, ICalculator> _calculators = new Dictionary<string, ICalculator>()
        {
            { "GrayScale", new GrayScaleCalculator() }
        };

        /// <summary>
        /// An unknown name gives null, and matching is case-sensitive.
        /// </summary>
        public ICalculator GetCalculator(string name)
        {
            if (!_calculators.ContainsKey(name))
            {
                return null;
            }

            return _calculators[name];
        }
    }

    internal class GrayScaleCalculator : ICalculator
    {
        public decimal Calc(params decimal[] decimals)
        {
            if (decimals == null) return 0;
            if (decimals.Length != 1) return 0;

            decimal d = decimals[0];
            // This is floor(log2 d)+1, so 255 gives 7+1 = 8 and 256 gives 9; a zero or negative
            // input makes the decimal cast throw.
            return (decimal)(Math.Floor(Math.Log((double)d, 2)) + 1);
        }
    }
}
