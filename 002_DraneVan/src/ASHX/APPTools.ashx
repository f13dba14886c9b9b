<%@ WebHandler Language="C#" Class="DraneVan.ASHX.APPTools" %>
