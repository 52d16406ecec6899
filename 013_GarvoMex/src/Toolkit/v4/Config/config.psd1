@{
    Toolkit = @{
        CompanyName = 'PSAppDeployToolkit'
    }
}
