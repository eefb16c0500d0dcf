/*
 * Abstract widget factory: reports its handled type and creates widgets from target and
 * descriptor.
 */
using System;

namespace LANDEFEN.UI.UILib
{
    public abstract class AWidgetGenerator
    {
        public abstract Type HandlerFor { get; }
        public abstract IWidget CreateWidget(object target, LANDEFEN.CoreApi.IWidgetDescriptor descriptor);
    }
}
