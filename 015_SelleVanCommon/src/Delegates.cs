/*
 * Two delegate types: a parameterless void callback and a one-argument function.
 */
using System;

namespace SelleVan.Common
{
    public delegate void EmptyAction();

    public delegate TResult Func<T, TResult>(T arg);
}
