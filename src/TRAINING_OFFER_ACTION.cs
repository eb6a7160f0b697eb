/// <summary>
/// Four offer actions, numbered explicitly from zero to three, with sending first.
/// </summary>
public enum TRAINING_OFFER_ACTION
{
	SEND_OFFER = 0,
	CANCEL_SENDED_OFFER = 1,
	CANCEL_RECEIVED_OFFER = 2,
	ACCEPT_OFFER = 3
}
