/*
 * Tests GetOptionalCommandData, which reads one element of a command's object array as the
 * requested type and gives the type's default when the index is past the end, the element is null
 * or the text cannot be converted. The assembly attribute turns off parallel test runs for the
 * whole project, which the database tests need because clsDBProcess keeps its statements, answers
 * and failure in shared static state.
 */
using System;
using POPsAPI.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace POPsAPI.Tests
{
    public class CommandsReceiverTests
    {
        enum Color { Red, Green }

        class Item { public string Code { get; set; } }

        [Fact]
        public void GetOptionalCommandData_reads_values_and_gives_default_otherwise()
        {
            var receiver = new CommandsReceiver();
            object[] data = { "12", "Green", null, "{\"Code\":\"A1\"}", "x" };

            // "12" is parsed as int, "Green" as the enum member of that name, and int? through its
            // underlying type.
            Assert.Equal(12, receiver.GetOptionalCommandData<int>(data, 0));
            Assert.Equal(Color.Green, receiver.GetOptionalCommandData<Color>(data, 1));
            Assert.Equal(12, receiver.GetOptionalCommandData<int?>(data, 0));
            // With the third argument true, the element is read as JSON into the object type.
            Assert.Equal("A1", receiver.GetOptionalCommandData<Item>(data, 3, true).Code);

            // Index 5 is past the end, index 2 is null (null for int?, 0 for int) and "x" cannot
            // be parsed, so each yields the default.
            Assert.Equal(0, receiver.GetOptionalCommandData<int>(data, 5));
            Assert.Null(receiver.GetOptionalCommandData<int?>(data, 2));
            Assert.Equal(0, receiver.GetOptionalCommandData<int>(data, 2));
            Assert.Equal(0, receiver.GetOptionalCommandData<int>(data, 4));
        }
    }
}
