// The names some reports give to classes of BelraBex.
global using SdlPaymentType = BelraBex.GarletorPaymentType;
global using SdlExpenseType = BelraBex.GarletorExpenseType;
