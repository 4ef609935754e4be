/// <summary>
/// Device notification reply with no members beyond those of BaseModel.
/// </summary>
public class NotificationDeviceModel : BaseModel<NotificationDeviceModel> {}
