/*
 * Base for actions that need no device target: the target result type is string, and
 * IsSelfConfigured always reads true, whatever its setter stores in the base.
 */
using BaseExtentionLibrary;
using System;

namespace GALMEZO.Core.Scripts
{
    public abstract class ActionNoTargetCustom : Action
    {
        public ActionNoTargetCustom(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        public override Type targetResultType => typeof(string);
        public override bool IsSelfConfigured { get => true; protected set => base.IsSelfConfigured = value; }
    }
}
