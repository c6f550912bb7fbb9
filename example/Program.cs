/*
 * Passes each command-line argument through a positive-integer precondition and prints whether it
 * was accepted or why not. It then shows a handled contract failure returning normally. Finally it
 * round-trips the last caught exception through BinaryFormatter.
 */
using System;
using System.Diagnostics.Contracts;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Example {
    static class Program {
        static void Take(int value) {
            __ContractsRuntime.Requires(value > 0, "value must be positive", "value > 0");
        }

        static void Main(string[] args) {
            // Keeps only the last failure, which may be a parse error from int.Parse as well as a
            // contract failure.
            Exception caught = null;
            foreach (var arg in args) {
                try {
                    Take(int.Parse(arg));
                    Console.WriteLine(arg + " accepted");
                } catch (Exception e) {
                    caught = e;
                    Console.WriteLine(arg + ": " + e.Message);
                }
            }

            EventHandler<ContractFailedEventArgs> handler = (s, a) => {
                Console.WriteLine("handled " + a.FailureKind + ": " + a.Condition);
                a.SetHandled();
            };
            Contract.ContractFailed += handler;
            // Zero fails the precondition, but the handler marks the failure handled, so execution
            // reaches the next line.
            Take(0);
            Console.WriteLine("returned without a throw");
            // Unsubscribing restores throwing behaviour for any later contract failures.
            Contract.ContractFailed -= handler;

            // With no arguments, or only valid ones, there is nothing to serialize.
            if (caught == null)
                return;
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, caught);
            stream.Position = 0;
            Console.WriteLine("read back: " + ((Exception)formatter.Deserialize(stream)).Message);
        }
    }
}
