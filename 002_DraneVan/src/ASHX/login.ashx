<%@ WebHandler Language="C#" Class="DraneVan.ASHX.login" %>
