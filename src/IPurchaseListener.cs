/*
 * Implemented by screens that want to hear back from the store about restored transactions.
 */
public interface IPurchaseListener
{
    void onTransactionsRestored(bool success);
}
