/*
 * Checks the contract runtime's failure path. A false Requires condition throws an exception whose
 * message names the failure kind, the condition and the user text. A ContractFailed handler that
 * calls SetHandled suppresses the throw, and ReportFailure keeps the given inner exception. The
 * thrown exception also survives serialization with its kind, user message and condition.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace System.Diagnostics.Contracts {
    public class ContractsRuntimeTests {
        [Fact]
        public void RequiresThrowsAPreconditionFailureOnlyWhenTheConditionFails() {
            // A true condition must return quietly, since any exception here fails the test.
            __ContractsRuntime.Requires(true, "must be positive", "x > 0");
            var e = Assert.ThrowsAny<Exception>(() => __ContractsRuntime.Requires(false, "must be positive", "x > 0"));
            Assert.Contains("Precondition failed", e.Message);
            Assert.Contains("x > 0", e.Message);
            Assert.Contains("must be positive", e.Message);
        }

        [Fact]
        public void AHandledFailureIsNotThrown() {
            ContractFailedEventArgs seen = null;
            EventHandler<ContractFailedEventArgs> handler = (s, a) => { seen = a; a.SetHandled(); };
            Contract.ContractFailed += handler;
            // ContractFailed is a static event, so the finally block removes the handler even if
            // the call throws; otherwise it would stay attached and affect other tests.
            try {
                __ContractsRuntime.Requires(false, "must be positive", "x > 0");
            } finally {
                Contract.ContractFailed -= handler;
            }
            // The handler assigns seen, so if it never ran this dereference fails the test.
            Assert.Equal(ContractFailureKind.Precondition, seen.FailureKind);
            Assert.Equal("x > 0", seen.Condition);
        }

        [Fact]
        public void AnUnhandledFailureThrowsWithItsInnerException() {
            var inner = new InvalidOperationException();
            // ThrowsAny accepts derived exception types, so the test doesn't depend on the
            // concrete class thrown.
            var e = Assert.ThrowsAny<Exception>(() => __ContractsRuntime.ReportFailure(ContractFailureKind.Assert, "msg", "c", inner));
            Assert.Same(inner, e.InnerException);
        }

        [Fact]
        public void TheThrownExceptionSurvivesABinaryFormatterRoundTrip() {
            var e = Assert.ThrowsAny<Exception>(() => __ContractsRuntime.Requires(false, "must be positive", "x > 0"));
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, e);
            stream.Position = 0;
            var copy = (Exception)formatter.Deserialize(stream);
            Assert.Equal(e.Message, copy.Message);
            // Calling GetObjectData on the copy exposes the stored fields, proving the
            // contract-specific data was restored, not just Message.
            var info = new SerializationInfo(copy.GetType(), new FormatterConverter());
            copy.GetObjectData(info, new StreamingContext());
            // The failure kind is stored as an integer, so it is cast back to the enum before
            // comparing.
            Assert.Equal(ContractFailureKind.Precondition, (ContractFailureKind)info.GetInt32("Kind"));
            Assert.Equal("must be positive", info.GetString("UserMessage"));
            Assert.Equal("x > 0", info.GetString("Condition"));
        }
    }
}
