<%@ Page Language="C#" %>
<%@ Import Namespace="swan" %>
<script runat="server">
    protected void ImageButton_Click(object sender, EventArgs e)
    {
        ImageObject img = Target.Text == "" ? new ImageObject(FileUpload1) : new ImageObject(FileUpload1, Target.Text);
        img.resize(800, 800);
        img.save();
        Result.Text = img.url + " " + img.image.Width + "x" + img.image.Height + " thumbnail " + img.thumbnail.url;
    }

    protected void SaveButton_Click(object sender, EventArgs e)
    {
        Result.Text = Target.Text == "" ? ImageHandler.saveRelative(FileUpload1) : ImageHandler.saveRelative(FileUpload1, Target.Text);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>swan example</title></head>
<body>
<form runat="server">
    <asp:FileUpload ID="FileUpload1" runat="server" />
    Target: <asp:TextBox ID="Target" runat="server" />
    <asp:Button ID="ImageButton" runat="server" Text="new ImageObject" OnClick="ImageButton_Click" />
    <asp:Button ID="SaveButton" runat="server" Text="saveRelative" OnClick="SaveButton_Click" />
    <p><asp:Label ID="Result" runat="server" /></p>
</form>
</body>
</html>
