/*
 * Parameterless yes/no test; its different arity keeps it apart from System.Predicate<T>.
 */
using System;

public delegate bool Predicate();
