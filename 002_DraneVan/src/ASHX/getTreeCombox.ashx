<%@ WebHandler Language="C#" Class="DraneVan.ASHX.getTreeCombox" %>
