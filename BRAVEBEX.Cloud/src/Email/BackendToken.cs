namespace BRAVEBEX.Cloud.Email
{
	/// <summary>A token with which a product's services send e-mail through the cloud under a sender name.</summary>
	public class BackendToken
	{
		public int Id { get; set; }
		public string Token { get; set; }
		public string SenderName { get; set; }
	}
}
