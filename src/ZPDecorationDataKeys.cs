/// <summary>
/// For helper optimisation, all keys are static constants.
/// </summary>
public class ZPDecorationDataKeys
{
  public const string INDEX = "index";
  public const string CASH_PRICE = "UsdEstimate";
  public const string ESSENCE_BASE_PRICE = "essencePrice";
  public const string IAP_ID = "id";
  public const string IDS_ID = "ids";
  public const string NAME = "name";
  public const string PREFAB = "prefab";
  public const string TAG = "tag";
  public const string LAYER = "layer";
  public const string PATTERN = "patternUnlockID";
  public const string CLAIMABLE_DESC = "claimableDesc";
  public const string CLAIMABLE_DESC_IDS = "claimableDescIDS";
}
