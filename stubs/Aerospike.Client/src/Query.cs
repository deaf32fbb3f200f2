// Stand-in for the Aerospike database client (Aerospike.Client): query statement, secondary-index
// filter and predicate expressions, with only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Aerospike.Client
{
    public sealed class Statement
    {
        public string Namespace { get; private set; }
        public string SetName { get; private set; }
        public Filter Filter { get; private set; }
        public PredExp[] PredExp { get; private set; }

        public void SetNamespace(string ns) => Namespace = ns;
        public void SetSetName(string setName) => SetName = setName;
        public void SetFilter(Filter filter) => Filter = filter;
        public void SetPredExp(params PredExp[] predExp) => PredExp = predExp;
    }

    public sealed class Filter
    {
        private Filter(string name, long begin, long end)
        {
            Name = name;
            Begin = begin;
            End = end;
        }

        public string Name { get; }
        public long Begin { get; }
        public long End { get; }

        /// <summary>Both ends are included.</summary>
        public static Filter Range(string name, long begin, long end) => new Filter(name, begin, end);

        internal bool Matches(Record record) =>
            record.GetValue(Name) is long value && value >= Begin && value <= End;
    }

    /// <summary>
    /// Predicate expressions in postfix order: each one takes its operands from the stack built by
    /// the ones before it, and the last one left on the stack decides whether a record matches.
    /// </summary>
    public abstract class PredExp
    {
        internal sealed class Context
        {
            public Record Record;
            public readonly Dictionary<string, object> Vars = new();
        }

        private sealed class Node : PredExp
        {
            private readonly Action<Stack<Func<Context, object>>> _build;
            public Node(Action<Stack<Func<Context, object>>> build) => _build = build;
            internal override void Build(Stack<Func<Context, object>> stack) => _build(stack);
        }

        internal abstract void Build(Stack<Func<Context, object>> stack);

        public static PredExp StringValue(string value) => new Node(s => s.Push(_ => value));

        public static PredExp StringVar(string name) => new Node(s => s.Push(c => c.Vars.TryGetValue(name, out var v) ? v : null));

        public static PredExp MapBin(string name) => new Node(s => s.Push(c => c.Record.GetValue(name)));

        public static PredExp StringEqual() => new Node(s =>
        {
            var right = s.Pop();
            var left = s.Pop();
            s.Push(c => left(c) is string l && right(c) is string r && l == r);
        });

        /// <summary>True when the predicate before the map holds for any value of the map, bound to the variable.</summary>
        public static PredExp MapValIterateOr(string varName) => new Node(s =>
        {
            var map = s.Pop();
            var predicate = s.Pop();
            s.Push(c => map(c) is IDictionary dict && dict.Values.Cast<object>().Any(v =>
            {
                c.Vars[varName] = v;
                return predicate(c) is true;
            }));
        });

        internal static Func<Record, bool> Compile(PredExp[] predExp)
        {
            if (predExp == null || predExp.Length == 0)
                return _ => true;

            var stack = new Stack<Func<Context, object>>();
            foreach (var exp in predExp)
                exp.Build(stack);
            if (stack.Count != 1)
                throw new AerospikeException(ResultCode.PARAMETER_ERROR, "Invalid predicate expression.");

            var root = stack.Pop();
            return record => root(new Context { Record = record }) is true;
        }
    }
}
