/*
 * Marker attribute, allowed only on methods, carrying no data.
 */
using System;

namespace Snow
{
    [AttributeUsage(AttributeTargets.Method)]
    public class LoadingEvent : Attribute { }
}
