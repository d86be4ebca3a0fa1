namespace PrineraConsts;
// Операции по сбросу пароля
public enum TypeOperationResetPassword
{ 
    GetHash,       // Получить хэш для сброса пароля
    ResetPassword  // Сбросить пароль
}
