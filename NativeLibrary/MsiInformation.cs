public class MsiInformation
{
	public string _ProductId;
	public string _ProductName;
	public string ProductId
	{
		get
		{
			string p = _ProductId;
			return p;
		}
	}
	public string ProductName
	{
		get
		{
			string p = _ProductName;
			return p;
		}
	}
}
