/*
 * Holds one rule's name, numeric id, category and description as getter/setter pairs with no
 * validation, so the strings start null and the id starts at zero.
 */
using System;

public sealed class SecurityRuleInfo
{
	private String ruleName;
	/// <summary>
	/// The id is an Int16, so it can only hold values from -32768 to 32767.
	/// </summary>
	private Int16 ruleId;
	private TotalSecurityEngine.Base.cEnumsAll.RuleCategory ruleCategory;
	private String ruleDescription;

	public SecurityRuleInfo ()
	{
	}

	public String GetRuleName ()
	{
		return this.ruleName;
	}

	public void SetRuleName (String value)
	{
		this.ruleName = value;
	}

	public Int16 GetRuleId ()
	{
		return ruleId;
	}

	public void SetRuleId (Int16 value)
	{
		this.ruleId = value;
	}

	public TotalSecurityEngine.Base.cEnumsAll.RuleCategory GetRuleCategory ()
	{
		return ruleCategory;
	}

	public void SetRuleCategory (TotalSecurityEngine.Base.cEnumsAll.RuleCategory value)
	{
		this.ruleCategory = value;
	}

	public String GetRuleDescription ()
	{
		return this.ruleDescription;
	}

	public void SetRuleDescription (String value)
	{
		this.ruleDescription = value;
	}
}
