/*
 * Combines the scores of all rules in Rule.Rules into one weighted result for an algorithm run,
 * and forwards intermediate save and reset calls to every rule. Each rule's weight is its Value
 * divided by the sum of all Values, so the total score is a weighted average of the rule scores.
 * The result keeps the per-rule scores and weights, the thread, the run and its variables
 * together.
 */
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Diagnostics;
using System;
using System.Collections.Generic;
using ALVITIA.Expressions;
using ALVITIA.Models;
using Newtonsoft.Json;
using Variables = ALVITIA.Retail.Tourplanner.Algorithm.Variables;

namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules
{
    public static class Evaluation
    {
        public static void IntermediateSave()
        {
            foreach (var rule in Rule.Rules)
                rule.IntermediateSave();
        }

        public static void IntermediateReset()
        {
            foreach (var rule in Rule.Rules)
                rule.IntermediateReset();
        }

        public static EvaluationResult Evaluate(TourplannerContext context, AlgorithmResult algorithm_result, Variables.VariableCollection v, ThreadIndex thread)
        {
            // Summe aller angewendeten Regeln
            var total_score = 0.0;
            // Example: rule values 3 and 1 give weights 0.75 and 0.25. Scores of 0.8 and 0.4 then
            // yield 0.75 × 0.8 + 0.25 × 0.4 = 0.7.
            var total_weight = (double)Rule.Rules.Sum(r => r.Value);
            var rule_scores = new List<(Rule rule, double score, double weight_percent)>();
            foreach (var p in Rule.Rules)
            {
                var rule_score = p.Evaluate(context, algorithm_result);
                rule_scores.Add((p, rule_score, p.Value / total_weight));
                total_score += rule_score * (p.Value / total_weight);
            }
            return new EvaluationResult(total_score, thread, rule_scores, algorithm_result, v);
        }
    }

    /// <summary>
    /// A result built by the constructor has IsNull false and a Score. None has IsNull true and
    /// leaves Score, RuleScores and AlgoResult unset.
    /// </summary>
    public struct EvaluationResult
    {
        public double? Score;
        public ThreadIndex Thread;
        public ImmutableArray<(Rule rule, double score, double weight_percent)> RuleScores;
        public AlgorithmResult AlgoResult;
        public Variables.VariableCollection Variables;

        public static EvaluationResult None => new EvaluationResult
        {
            IsNull = true,
        };

        public bool IsNull
        {
            get;
            private set;
        }

        public EvaluationResult(double score, ThreadIndex thread, IEnumerable<(Rule rule, double score, double weight_percent)> rule_scores, AlgorithmResult algorithm_result, Variables.VariableCollection variables)
        {
            this.Score = score;
            this.Thread = thread;
            this.RuleScores = rule_scores.ToImmutableArray();
            // A null run throws, so every result built by the constructor carries an AlgoResult.
            this.AlgoResult = algorithm_result ?? throw new ArgumentNullException(nameof(algorithm_result));
            this.Variables = variables;
            this.IsNull = false;
        }
    }

    public class EvaluationEventArgs : EventArgs
    {
        public EvaluationResult Evaluation_result;
        public EvaluationType Type;

        public EvaluationEventArgs(EvaluationResult evaluation_result, EvaluationType type)
        {
            this.Evaluation_result = evaluation_result;
            this.Type = type;
        }
    }
}
