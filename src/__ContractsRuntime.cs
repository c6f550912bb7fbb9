/*
 * Precondition checks here report failures through the runtime's contract-failed event and throw a
 * private exception when that event returns a message. Requires reports a Precondition failure
 * when its condition is false. ReportFailure hands the failure to
 * ContractHelper.RaiseContractFailedEvent, and only a non-null result reaches TriggerFailure. The
 * exception keeps the kind, user message and condition text through serialization.
 */
using System.Diagnostics.Contracts;
using System.Diagnostics.Contracts.Internal;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Security;

namespace System.Diagnostics.Contracts {
    internal static class __ContractsRuntime {
        internal static void ReportFailure(System.Diagnostics.Contracts.ContractFailureKind kind, System.String msg, System.String conditionTxt, System.Exception inner) {
            System.String failureMessage = System.Diagnostics.Contracts.Internal.ContractHelper.RaiseContractFailedEvent(kind, msg, conditionTxt, inner);

            // A null result leaves the failure unthrown, so the caller carries on past the failed
            // check.
            if (failureMessage != null)
                TriggerFailure(kind, failureMessage, msg, conditionTxt, inner);
        }

        internal static void TriggerFailure(System.Diagnostics.Contracts.ContractFailureKind kind, System.String msg, System.String userMessage, System.String conditionTxt, System.Exception inner) {
            throw new ContractException(kind, msg, userMessage, conditionTxt, inner);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        internal static void Requires(System.Boolean condition, System.String msg, System.String conditionTxt) {
            if (!condition)
                ReportFailure(ContractFailureKind.Precondition, msg, conditionTxt, null);
        }

        [SuppressMessage("Microsoft.Design", "CA1064:ExceptionsShouldBePublic")]
        [Serializable]
        private class ContractException : Exception {
            private ContractFailureKind _Kind;
            private string _UserMessage;
            private string _Condition;

            public ContractException(ContractFailureKind kind, string failure, string usermsg, string condition, Exception inner)
                : base(failure, inner) {
                this._Kind = kind;
                this._UserMessage = usermsg;
                this._Condition = condition;
            }

            /// <summary>
            /// The deserializing constructor must read the same keys that GetObjectData writes.
            /// </summary>
            private ContractException(SerializationInfo info, StreamingContext context)
                : base(info, context) {
                // Kind is stored as the enum and read back as its underlying integer.
                this._Kind = (ContractFailureKind)info.GetInt32("Kind");
                this._UserMessage = info.GetString("UserMessage");
                this._Condition = info.GetString("Condition");
            }

            [SecurityCritical]
            public override void GetObjectData(SerializationInfo info, StreamingContext context) {
                base.GetObjectData(info, context);
                info.AddValue("Kind", this._Kind);
                info.AddValue("UserMessage", this._UserMessage);
                info.AddValue("Condition", this._Condition);
            }
        }
    }
}
