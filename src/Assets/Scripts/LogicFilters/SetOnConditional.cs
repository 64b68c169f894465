/*
 * Tests every ConditionalItem in Conditionals against Memory and passes only if all pass; an empty
 * array passes. Each item compares a Memory variable with a literal or, when the value starts with
 * "$", with another Memory variable. EQ and NEQ compare the raw strings, and LT through GTE
 * compare them as doubles. Example: "3.0" against "3" fails EQ but passes GTE.
 */
using UnityEngine;

public class SetOnConditional : MonoBehaviour {

	[System.Serializable]
	public class ConditionalItem {
		public string variable;
		
		public enum Evaluator {
			EQ,
			NEQ,
			LT,
			LTE,
			GT,
			GTE
		}
		
		public Evaluator eval;
		
		public string value;

		public bool EvaluatesTo() {
			string value = this.value;
			// Only a leading "$" marks a reference; a missing referenced key reads as an empty
			// string.
			if (value.StartsWith("$")) {
				value = Memory.GetString(value);
			}

			double val1;
			// TryParse leaves 0 when the text is empty or not a number, so such values compare as
			// 0 in the ordered cases.
			double.TryParse(Memory.GetString(variable), out val1);
			double val2;
			double.TryParse(value, out val2);
			
			// EQ and NEQ ignore the parsed numbers and compare text exactly, including case and
			// formatting.
			switch (eval) {
			case Evaluator.EQ:
				return value.Equals(Memory.GetString(variable));
			case Evaluator.NEQ:
				return !value.Equals(Memory.GetString(variable));
			case Evaluator.LT:
				return val1 < val2;
			case Evaluator.LTE:
				return val1 <= val2;
			case Evaluator.GT:
				return val1 > val2;
			case Evaluator.GTE:
				return val1 >= val2;
			default:
				break;
			}
			
			return false;
		}
	}
	
	public ConditionalItem[] Conditionals;
	
	public bool EvaluatesTo() {
		foreach (ConditionalItem item in Conditionals) {
			if (!item.EvaluatesTo()) {
				return false;
			}
		}
		
		return true;
	}
	
	public virtual bool Check() {
		return EvaluatesTo();
	}
}
