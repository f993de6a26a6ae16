/*
 * A transition rule: a cell in StartState moves to EndState when its conditions hold, each
 * condition testing one neighbour count. CondLogic picks how several condition results combine (0
 * AND, 1 OR, 2 XOR, 3 NAND, 4 NOR, 5 XNOR) and caches that method in a delegate. A rule with no
 * conditions always passes, and a single condition's result is used directly, so the logic applies
 * only to two or more. The rule converts to and from RuleSave for saving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Rule {

	public Rule() {
		StartState = 0;
		EndState = 0;
		CondLogic = 0;

		conditions = new List<Condition>();
	}

	public Rule(RuleSave rule) {

		StartState = rule.start;
		EndState = rule.end;
		CondLogic = rule.logic;

		LoadConditions(rule.conditions);
	}

	public int StartState { get; set; }
	public int EndState { get; set; }
	public int CondLogic {
		get { return logicIndex; }
		set { 
			// Out-of-range values such as 7 become 0, and 0 is what gets saved afterward.
			if (value < 0 || value > 5)
				value = 0;
			logicIndex = value;
			op = GetLogicDelegate();
		}
	}

	List<Condition> conditions;
	int logicIndex;

	void LoadConditions(List<ConditionSave> c) {
		// A save without a condition list loads as an empty list, which ConditionsMet treats as
		// always true.
		if (c == null) {
			conditions = new List<Condition>();
			return;
		}

		conditions = new List<Condition>();
		for (int i = 0; i < c.Count; i++)
			conditions.Add(new Condition(c[i].state, c[i].operation, c[i].quantity));
	}

	public RuleSave GetSaveableRule() {
		RuleSave rule = new RuleSave();
		rule.start = StartState;
		rule.end = EndState;
		rule.logic = CondLogic;
		rule.conditions = new List<ConditionSave>();

		for (int i = 0; i < conditions.Count; i++)
			rule.conditions.Add(conditions[i].GetSaveableCondition());

		return rule;
	}

	/// <summary>
	/// nHood is indexed by state number, so each condition's State must be less than its length.
	/// </summary>
	public bool ConditionsMet(int[] nHood) {

		if (conditions.Count <= 0)
			return true;

		if (conditions.Count == 1)
			return conditions[0].MeetsCond(nHood[conditions[0].State]);

		return op(GetConditionValues(nHood));
	}

	bool[] GetConditionValues(int[] nHood) {
		bool[] vals = new bool[conditions.Count];

		for (int i = 0; i < conditions.Count; i++)
			vals[i] = conditions[i].MeetsCond(nHood[conditions[i].State]);

		return vals;
	}

	delegate bool logic(bool[] conditionValues);
	logic op;

	logic GetLogicDelegate () {
		switch (CondLogic) {
		case 0:
			return And;
		case 1:
			return Or;
		case 2:
			return Xor;
		case 3:
			return Nand;
		case 4:
			return Nor;
		case 5:
			return Xnor;
		default:
			return And;
		}
	}

	bool And(bool[] conditionValues) {
		if (conditionValues.Length <= 0)
			return false;
		bool running = conditionValues[0];
		for (int i = 1; i < conditionValues.Length; i++) {
			running = running && conditionValues[i];
			if (!running)
				return false;
		}
		return true;
	}

	bool Nand(bool[] conditionValues) {
		return !And(conditionValues);
	}

	bool Or(bool[] conditionValues) {
		bool running = conditionValues[0];
		for (int i = 1; i < conditionValues.Length; i++) {
			running = running || conditionValues[i];
			if (running)
				return true;
		}
		return false;
	}

	bool Nor(bool[] conditionValues) {
		return !Or(conditionValues);
	}

	/// <summary>
	/// True when an odd number of conditions hold: {T, T, F} gives false and {T, T, T} gives true.
	/// </summary>
	bool Xor(bool[] conditionValues) {
		bool running = conditionValues[0];
		for (int i = 1; i < conditionValues.Length; i++) {
			running ^= conditionValues[i];
		}
		return running;
	}

	bool Xnor(bool[] conditionValues) {
		return !Xor(conditionValues);
	}

	public void PrintRule() {

		// Both tables follow the same index order as the logic and operation switches.
		string[] logic = new string[] { "AND", "OR", "XOR", "NAND", "NOR", "XNOR" };
		string[] operation = new string[] { "=", "!=", ">", ">=", "<", "<=" };

		Debug.Log(string.Format("Transistion from {0} to {1} when: ", StartState, EndState));
		for (int i = 0; i < conditions.Count; i++)
			Debug.Log("   Num neighbours in state" + conditions[i].State.ToString() + operation[conditions[i].Operation] + conditions[i].Quantity.ToString());
		Debug.Log("Using: " + logic[CondLogic]);
	}

}
