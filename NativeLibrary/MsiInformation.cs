/// <summary>
/// Holds a product id and name in public fields, which the read-only properties return unchanged.
/// </summary>
public class MsiInformation
{
	public string _ProductId;
	public string _ProductName;
	public string ProductId
	{
		get
		{
			return _ProductId;
		}
	}
	public string ProductName
	{
		get
		{
			return _ProductName;
		}
	}
}
