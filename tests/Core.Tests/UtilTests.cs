/*
 * Tests small helpers: EnumConverter parsing of names, numbers and flag lists with a console
 * message for unknown names, GetRandomDistinctElements, GetFormatted for nested exceptions,
 * MathUtil.PositiveModulo, and the Observable value wrapper.
 */
using System;
using System.IO;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Util;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class UtilTests
    {
        /// <summary>
        /// Power-of-two values let names combine, so Red, Blue gives 5.
        /// </summary>
        [Flags]
        public enum Colors
        {
            None = 0,
            Red = 1,
            Green = 2,
            Blue = 4
        }

        [Fact]
        public void EnumConverterParsesNamesNumbersAndFlagsAndLogsUnknownNames()
        {
            // Console output goes to a StringWriter to catch the message and is restored in
            // finally so later tests write to the real console.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Assert.Equal(Colors.Green, EnumConverter<Colors>.Convert("Green"));
                Assert.Equal(Colors.Blue, EnumConverter<Colors>.Convert("4"));
                Assert.Equal(Colors.Red | Colors.Blue, EnumConverter<Colors>.Convert("Red, Blue"));
                // Valid input writes nothing; an unknown name gives None, the zero value, and
                // writes a message naming it.
                Assert.Equal("", output.ToString());
                Assert.Equal(Colors.None, EnumConverter<Colors>.Convert("Purple"));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Purple is not a member", output.ToString());
        }

        [Fact]
        public void GetRandomDistinctElementsPicksEachPositionOnce()
        {
            var items = new[] { 1, 2, 3, 4, 5 };

            // Taking all five and sorting gives the input back, so no position was picked twice;
            // ToArray forces the enumeration so that asking for six throws inside the lambda.
            var picked = items.GetRandomDistinctElements(5).ToArray();

            Assert.Equal(items, picked.OrderBy(each => each));
            Assert.Throws<ArgumentException>(() => items.GetRandomDistinctElements(6).ToArray());
        }

        [Fact]
        public void GetFormattedIndentsEachInnerException()
        {
            var exception = new Exception("outer", new Exception("inner"));

            // Each inner exception goes on its own line one tab deeper, every line ending in
            // Environment.NewLine.
            Assert.Equal("outer" + Environment.NewLine + "\tinner" + Environment.NewLine, exception.GetFormatted());
        }

        [Fact]
        public void PositiveModuloOfANegativeNumber()
        {
            // In C# -1 % 5 is -1; the positive form gives 4.
            Assert.Equal(4, MathUtil.PositiveModulo(-1, 5));
        }

        [Fact]
        public void ObservableRaisesValueChangedAndConverts()
        {
            var observable = new Observable<int>(1);
            int changes = 0;
            observable.ValueChanged += () => changes++;

            // Both setters raise ValueChanged, two in all, and the implicit conversion reads the
            // current value.
            observable.Value = 2;
            observable.SetValue(3);
            int value = observable;

            Assert.Equal(2, changes);
            Assert.Equal(3, observable.GetValue());
            Assert.Equal(3, value);
        }
    }
}
