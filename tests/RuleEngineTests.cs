/*
 * Tests the rule engine directly: how a Condition compares a neighbour count, how a Rule combines
 * its conditions by its logic index, how CAData picks the next state, and how Board.FillBoard
 * applies shares. Count arrays are indexed by state, so new[] { 5, 3, 0 } means five neighbours in
 * state 0 and three in state 1.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class RuleEngineTests {

    [Theory]
    [InlineData(0, "FTF")]  // =
    [InlineData(1, "TFT")]  // ≠
    [InlineData(2, "FFT")]  // >
    [InlineData(3, "FTT")]  // ≥
    [InlineData(4, "TFF")]  // <
    [InlineData(5, "TTF")]  // ≤
    [InlineData(9, "FTF")]  // an unknown index falls back to =
    public void ConditionComparesCountsOneTwoThreeWithTwo(int operation, string expected) {
        Condition condition = new Condition(1, operation, 2);
        // Records MeetsCond for counts 1, 2 and 3 against the quantity 2.
        string met = string.Concat(new[] { 1, 2, 3 }.Select(n => condition.MeetsCond(n) ? "T" : "F"));
        Assert.Equal(expected, met);
    }

    static Rule TwoConditionRule(int logic) {
        var conditions = new List<ConditionSave> {
            new ConditionSave { state = 1, operation = 0, quantity = 1 },
            new ConditionSave { state = 2, operation = 0, quantity = 1 }
        };
        // Both conditions ask for exactly one neighbour: the first in state 1, the second in state
        // 2.
        return new Rule(new RuleSave { start = 0, end = 1, logic = logic, conditions = conditions });
    }

    [Theory]
    [InlineData(0, "TFFF")]  // AND
    [InlineData(1, "TTTF")]  // OR
    [InlineData(2, "FTTF")]  // XOR
    [InlineData(3, "FTTT")]  // NAND
    [InlineData(4, "FFFT")]  // NOR
    [InlineData(5, "TFFT")]  // XNOR
    public void RuleCombinesTwoConditionsByItsLogic(int logic, string expected) {
        Rule rule = TwoConditionRule(logic);
        // Both conditions met, only the first, only the second, neither.
        int[][] counts = { new[] { 0, 1, 1 }, new[] { 0, 1, 0 }, new[] { 0, 0, 1 }, new[] { 0, 0, 0 } };
        Assert.Equal(expected, string.Concat(counts.Select(c => rule.ConditionsMet(c) ? "T" : "F")));
    }

    [Fact]
    public void ChainedXorHoldsForAnOddNumberOfConditions() {
        var met = new ConditionSave { state = 1, operation = 0, quantity = 1 };
        var rule = new Rule(new RuleSave { logic = 2, conditions = new List<ConditionSave> { met, met, met } });
        // Three met conditions under XOR give true (T xor T xor T), so XOR is applied pairwise and
        // does not mean exactly one.
        Assert.True(rule.ConditionsMet(new[] { 0, 1 }));
    }

    [Fact]
    public void RuleWithoutConditionsAlwaysFiresAndASingleConditionIgnoresTheLogic() {
        Assert.True(new Rule(new RuleSave { logic = 4, conditions = new List<ConditionSave>() }).ConditionsMet(new[] { 0, 0 }));
        // A null conditions list fires just like an empty one.
        Assert.True(new Rule(new RuleSave { logic = 4 }).ConditionsMet(new[] { 0, 0 }));

        var single = new List<ConditionSave> { new ConditionSave { state = 1, operation = 0, quantity = 1 } };
        Rule nand = new Rule(new RuleSave { logic = 3, conditions = single });
        // A lone condition under NAND gives the condition's own result, not its negation.
        Assert.True(nand.ConditionsMet(new[] { 0, 1 }));
        Assert.False(nand.ConditionsMet(new[] { 0, 0 }));
    }

    [Fact]
    public void FirstMatchingRuleWinsAndNoMatchKeepsTheState() {
        new Game();
        CASave save = new CASave("Rules", 1, 1, false);
        var three = new List<ConditionSave> { new ConditionSave { state = 1, operation = 0, quantity = 3 } };
        save.rules.Add(new RuleSave { start = 0, end = 1, conditions = three });
        save.rules.Add(new RuleSave { start = 0, end = 2, conditions = new List<ConditionSave>() });
        save.rules.Add(new RuleSave { start = 1, end = 0, conditions = three });
        CAData data = new CAData(save);

        // Rules: 0 → 1 on three state-1 neighbours, 0 → 2 always, and 1 → 0 on three. With two
        // state-1 neighbours the first rule fails and the unconditional second rule wins. State 1
        // with two such neighbours fails its only rule and stays 1. State 2 has no rule and stays
        // 2.
        Assert.Equal(1, data.GetNextState(0, new[] { 5, 3, 0 }));
        Assert.Equal(2, data.GetNextState(0, new[] { 6, 2, 0 }));
        Assert.Equal(1, data.GetNextState(1, new[] { 6, 2, 0 }));
        Assert.Equal(2, data.GetNextState(2, new[] { 5, 3, 0 }));
    }

    [Fact]
    public void FillBoardSetsAFullShareAndLeavesCellsAtZero() {
        new Game();
        CASave save = new CASave("Fill", 1, 1, false);
        save.boardProperties.startBoard[3, 4] = 1;
        Board board = new Board(save);

        board.FillBoard(new[] { 0f, 0f });
        // All-zero shares leave the sum at 1, while a full share for state 1 sets every cell to 1.
        Assert.Equal(1, board.Values.Sum());

        board.FillBoard(new[] { 0f, 1f });
        Assert.All(board.Values, v => Assert.Equal(1, v));
    }
}
