/// <summary>
/// Holds a gift's type, chest type, amount and an extra number, all set by the constructor.
/// </summary>
public class GiftInfo{
	public int gifttype;
	public int chesttype;
	public int amount = 1, auxnum = 1;
	public GiftInfo(int gifttype, int amount, int auxnum, int chesttype){
		this.gifttype = gifttype;
        this.amount = amount;
		this.auxnum = auxnum;
		this.chesttype = chesttype;
	}
}
