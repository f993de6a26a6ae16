/*
 * Tests one neighbour count against Quantity using a comparison picked by an integer code: 0 =, 1
 * !=, 2 >, 3 >=, 4 <, 5 <=. Setting Operation caches the matching method in a delegate, so
 * MeetsCond does not switch on each call. Codes outside 0–5 compare for equality, but the raw code
 * is still stored and saved.
 */
using UnityEngine;

public class Condition {

	public Condition(int state, int op, int quant) {
		State = state;
		Operation = op;
		// Order is free: the comparison methods read Quantity when called, not when the delegate
		// is made.
		Quantity = quant;
	}

	public int State { get; set; }
	public int Operation {
		get { return operationIndex; }
		set {
			operationIndex = value;
			operation = getOperationDelegate();
		}
	}
	public int Quantity { get; set; }
	int operationIndex;

	public ConditionSave GetSaveableCondition() {
		ConditionSave condition = new ConditionSave();
		condition.state = State;
		condition.operation = Operation;
		condition.quantity = Quantity;
		return condition;
	}

	/// <summary>
	/// The argument is the count of neighbours in State. With code 3 and Quantity 2, a count of 2
	/// passes.
	/// </summary>
	public bool MeetsCond(int numCondState) {
		return operation(numCondState);
	}

	delegate bool OperationDelegate (int numCondState);
	OperationDelegate operation;

	OperationDelegate getOperationDelegate() {
		switch (Operation) {
		case 0:
			return Equal;
		case 1:
			return NotEqual;
		case 2:
			return GreaterThan;
		case 3:
			return GreaterThanOrEqual;
		case 4:
			return LessThan;
		case 5:
			return LessThanOrEqual;
		default:
			return Equal;
		}
	}

	bool Equal(int numCondState) {
		if (numCondState == Quantity)
			return true;
		return false;
	}

	bool NotEqual(int numCondState) {
		if (numCondState != Quantity)
			return true;
		return false;
	}

	bool GreaterThan(int numCondState){
		if (numCondState > Quantity)
			return true;
		return false;
	}

	bool GreaterThanOrEqual(int numCondState) {
		if (numCondState >= Quantity)
			return true;
		return false;
	}

	bool LessThan(int numCondState) {
		if (numCondState < Quantity)
			return true;
		return false;
	}

	bool LessThanOrEqual(int numCondState) {
		if (numCondState <= Quantity)
			return true;
		return false;
	}

}
