create table Posts(Title nvarchar(400), Content nvarchar(4000), Link nvarchar(400), PublishedDate datetime, Author nvarchar(400));
