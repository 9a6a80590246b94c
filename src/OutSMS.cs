namespace OutSMS
{
    // The value of the user property OutSMSHelper.SmsTag that marks a mail item as an SMS.
    public static class OutSMS
    {
        public const int Yes = 1;
    }
}
